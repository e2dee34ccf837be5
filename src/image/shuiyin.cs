/*
 * Stamps a watermark image or a line of text onto an image file in place. Each method draws onto
 * the loaded image and saves the result to a temporary file beside the original. It then deletes
 * the original and renames the temporary file over it. Success returns "1"; failure returns "0"
 * followed by the error message, after releasing whatever was created.
 */
using System;
using System.IO;

using System.Drawing.Drawing2D;
namespace MiteTo.image
{
    public class shuiyin
    {
        public static string imgSy(string path, string syImg)
        {
            System.Drawing.Image img = null;
            System.Drawing.Image srcImg = null;
            System.Drawing.Graphics g = null;
            try
            {
                img = System.Drawing.Image.FromFile(path);
                srcImg = System.Drawing.Image.FromFile(syImg);
                g = System.Drawing.Graphics.FromImage(img);
                // The watermark keeps its own size and sits 10 pixels in from the bottom-right
                // corner: on an 800x600 image, a 100x50 mark is drawn at (690, 540).
                g.DrawImage(srcImg, new System.Drawing.Rectangle(img.Width - srcImg.Width - 10, img.Height - srcImg.Height - 10, srcImg.Width, srcImg.Height), 0, 0, srcImg.Width, srcImg.Height, System.Drawing.GraphicsUnit.Pixel);
                g.Dispose();

                // Inserts 1 before the last four characters, which fits three-letter extensions:
                // "p.jpg" becomes "p1.jpg".
                string tempPath = path.Substring(0, path.Length - 4) + "1" + path.Substring(path.Length - 4, 4);
                img.Save(tempPath);
                // Image.FromFile keeps the file locked until the image is disposed, so img must be
                // released before the original is deleted.
                img.Dispose();
                srcImg.Dispose();

                clsFileOperations.DeleteFile(path);
                clsFileOperations.MoveFile(tempPath, path);

                return "1";//如果函数返回1则说明成功添加水印

            }
            catch (Exception e)
            {
                if (g != null) g.Dispose();
                if (img != null) img.Dispose();
                if (srcImg != null) srcImg.Dispose();
                return "0" + e.Message;//如果函数返回0则说明添加水印没有成功
            }
        }

        public static string fontSy(string path, string syFont, System.Drawing.Color color, int syY, int syX, float emSize)
        {
            System.Drawing.Image img = null;
            System.Drawing.Graphics g = null;
            System.Drawing.Font f = null;
            System.Drawing.Brush b = null;
            try
            {
                img = System.Drawing.Image.FromFile(path);
                g = System.Drawing.Graphics.FromImage(img);
                g.DrawImage(img, 0, 0, img.Width, img.Height);

                f = new System.Drawing.Font("Verdana", emSize);
                b = new System.Drawing.SolidBrush(color);

                string syString = syFont.Trim();
                // syY comes before syX in the signature, but DrawString takes x then y. The text
                // is drawn in Verdana at emSize points.
                g.DrawString(syString, f, b, syX, syY);
                g.Dispose();
                f.Dispose();
                b.Dispose();

                // Same temporary name as in imgSy. Here the original is deleted only if it still
                // exists before the rename.
                string tempPath = path.Substring(0, path.Length - 4) + "1" + path.Substring(path.Length - 4, 4);
                img.Save(tempPath);
                img.Dispose();

                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }
                System.IO.File.Move(tempPath, path);
                return "1";
            }
            catch (Exception e)
            {
                if (g != null) g.Dispose();
                if (f != null) f.Dispose();
                if (b != null) b.Dispose();
                if (img != null) img.Dispose();
                return "0" + e.Message;
            }
        }
    }
}
