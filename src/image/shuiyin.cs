using System;
using System.IO;

using System.Drawing.Drawing2D;
namespace MiteTo.image
{
    public class shuiyin
    {
        public static string imgSy(string path, string syImg)
        {
            try
            {
                System.Drawing.Image img = System.Drawing.Image.FromFile(path);
                System.Drawing.Image srcImg = System.Drawing.Image.FromFile(syImg);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(img);
                g.DrawImage(srcImg, new System.Drawing.Rectangle(img.Width - srcImg.Width - 10, img.Height - srcImg.Height - 10, srcImg.Width, srcImg.Height), 0, 0, srcImg.Width, srcImg.Height, System.Drawing.GraphicsUnit.Pixel);
                g.Dispose();

                string gp = path.Substring(0, path.Length - 4) + "1" + path.Substring(path.Length - 4, 4);
                img.Save(gp);
                img.Dispose();
                img.Dispose();
                srcImg.Dispose();

                clsFileOperations.DeleteFile(path);
                clsFileOperations.MoveFile(gp, path);

                return "1";//如果函数返回1则说明成功添加水印

            }
            catch (Exception e)
            {
                return "0" + e.Message;//如果函数返回0则说明添加水印没有成功
            }
        }

        public static string fontSy(string path, string syFont, System.Drawing.Color color, int syY, int syX, float emSize)
        {
            try
            {
                System.Drawing.Image img = System.Drawing.Image.FromFile(path);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(img);
                g.DrawImage(img, 0, 0, img.Width, img.Height);

                System.Drawing.Font f = new System.Drawing.Font("Verdana", emSize);
                System.Drawing.Brush b = new System.Drawing.SolidBrush(color);

                string syString = syFont.Trim();
                g.DrawString(syString, f, b, syY, syX);
                g.Dispose();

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
                return "0" + e.Message;
            }
        }
    }
}
