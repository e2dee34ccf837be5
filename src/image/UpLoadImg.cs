/*
 * Saves uploaded images under ~/upload/<year>/<month>/. Both updateImg overloads decode the upload
 * twice from its input stream. The first pass writes a bounded-size copy under a timestamp name;
 * the second writes a thumbnail with a Small_ prefix. They return the thumbnail's site-relative
 * path, a prompt when no file was chosen, or "no" after alerting an error. FileImg stores the raw
 * upload without resizing. All server paths are mapped through the page that clsJavaScript.page
 * returns.
 */
using System;
using System.Web;
namespace MiteTo.image
{
    public class UpLoadImg
    {
        /// <summary>
        /// Static, so the watermark switch and the path below are shared by every request in the
        /// application. Only the int[] overload of updateImg reads them.
        /// </summary>
        public static bool blWate = false;//是否添加图片水印
        public static string strWate = "";//水印图片的路径
        public static bool ImgType(HttpPostedFile hpf)
        {
            // Returns true when the content type, compared in lower case, is none of the six
            // accepted image types, so true means reject. image/pjpeg and image/x-png are older
            // browser names for JPEG and PNG.
            if (hpf.ContentType.ToLower() != "image/jpeg" && hpf.ContentType.ToLower() != "image/pjpeg" && hpf.ContentType.ToLower() != "image/gif" && hpf.ContentType.ToLower() != "image/x-png" && hpf.ContentType.ToLower() != "image/png" && hpf.ContentType.ToLower() != "image/bmp")
            {
                return true;
            }
            else
                return false;
        }

        public static string updateImg(HttpPostedFile hpf, string strFileName, int[] intWh)
        {
            string strReturn = "";
            // The extension is the text after the last dot of the last backslash-separated
            // segment, lowercased: "C:\pics\Cat.JPG" gives "jpg". A name with no dot yields the
            // whole name.
            string[] arrNewName = hpf.FileName.Split('\\');
            string fileExt = arrNewName[arrNewName.Length - 1].ToLower(); //文件扩展名
            string[] arrNewExt = fileExt.Split('.');
            fileExt = arrNewExt[arrNewExt.Length - 1];
            string fileName = "";
            if (hpf.FileName.Length < 1)
            {
                strReturn = ("请选择您要上传的图片");
                return strReturn;
            }
            else
            {
                string strFileNm = "";

                // Creates the year folder, then the month folder inside it, before anything is
                // saved there.
                clsFileOperations.newFolder(clsJavaScript.page.Server.MapPath("~/upload/" + DateTime.Now.Year.ToString()));
                clsFileOperations.newFolder(clsJavaScript.page.Server.MapPath("~/upload/" + DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString()));

                // The stamp ddHHssffff is day, hour, second and ten-thousandths of a second, with
                // no minutes: 14:25:07.1234 on the 5th gives 0514071234. With strFileName "p" and
                // extension jpg, the large image is <year>/<month>/0514071234p.jpg and the
                // thumbnail <year>/<month>/Small_0514071234p.jpg.
                strFileNm = DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString() + "/" + DateTime.Now.ToString("ddHHssffff") + strFileName;

                fileName = DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString() + "/Small_" + DateTime.Now.ToString("ddHHssffff") + strFileName + "." + fileExt;

                // From here on fileExt holds the large image's relative path, not the extension.
                fileExt = strFileNm + "." + fileExt;




                string bigPath = clsJavaScript.page.Server.MapPath("~/upload/") + fileExt;//大图路径
                System.Drawing.Image bitMap = System.Drawing.Image.FromStream(hpf.InputStream, true);
                // Large-image bounds are five times the requested size, so intWh {100, 80} allows
                // 500 by 400. A zero entry, a missing entry or a null array falls back through the
                // checks and catches to 360 by 300.
                int maxWidth = 360;
                int maxHight = 300;
                try
                {
                    maxWidth = intWh[0] * 5;
                    if (maxWidth == 0)
                    {
                        maxWidth = 360;
                    }
                }
                catch
                {
                    maxWidth = 360;
                }
                try
                {
                    maxHight = intWh[1] * 5;
                    if (maxHight == 0)
                    {
                        maxHight = 300;
                    }
                }
                catch
                {
                    maxHight = 300;
                }

                int newWidth;
                int newHight;
                // Shrinks by width first, then by height if the result is still too tall, each
                // time keeping the aspect ratio with integer division. Images already within
                // bounds keep their size. Fitting 1000x1000 into 500x400 gives 500x500 after the
                // width step, then 400x400 after the height step.
                if (bitMap.Width > maxWidth)
                {
                    newWidth = maxWidth;
                    newHight = (bitMap.Height) * maxWidth / bitMap.Width;
                }
                else
                {
                    newWidth = bitMap.Width;
                    newHight = bitMap.Height;
                }
                if (newHight > maxHight)
                {
                    newHight = maxHight;
                    newWidth = (bitMap.Width) * maxHight / bitMap.Height;
                }

                System.Drawing.Image myThumbnail = new System.Drawing.Bitmap(newWidth, newHight);
                // The canvas is cleared to white before the upload is drawn over its full area, so
                // transparent parts of a PNG or GIF come out white.
                System.Drawing.Graphics myGraphic = System.Drawing.Graphics.FromImage(myThumbnail);
                //高品质插值          
                myGraphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                //高品质，低速度，呈现                                  
                myGraphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                //清除画板                        
                myGraphic.Clear(System.Drawing.Color.White);
                //画图片                                           
                myGraphic.DrawImage(bitMap, new System.Drawing.Rectangle(0, 0, myThumbnail.Width, myThumbnail.Height), new System.Drawing.Rectangle(0, 0, bitMap.Width, bitMap.Height), System.Drawing.GraphicsUnit.Pixel);
                try
                {
                    // The output format follows the declared content type, not the file's
                    // extension. A type outside the listed cases saves nothing, and the method
                    // carries on.
                    switch (hpf.ContentType.ToLower())
                    {
                        case ("image/pjpeg"): myThumbnail.Save(bigPath, System.Drawing.Imaging.ImageFormat.Jpeg); break;
                        case ("image/jpeg"): myThumbnail.Save(bigPath, System.Drawing.Imaging.ImageFormat.Jpeg); break;
                        case ("image/gif"): myThumbnail.Save(bigPath, System.Drawing.Imaging.ImageFormat.Gif); break;
                        case ("image/x-png"): case ("image/png"): myThumbnail.Save(bigPath, System.Drawing.Imaging.ImageFormat.Png); break;
                        case ("image/bmp"): myThumbnail.Save(bigPath, System.Drawing.Imaging.ImageFormat.Bmp); break;
                    }
                    // imgSy catches its own errors and returns them as a string, which is dropped
                    // here, so a watermark failure does not fail the upload.
                    if (blWate)
                    {
                        shuiyin.imgSy(bigPath, strWate);
                    }
                }
                catch (Exception errImg)
                {
                    // Backslashes are stripped from the alerted message, and the caller gets a
                    // bare "no" with no path.
                    clsJavaScript.Show("保存大图失败" + errImg.Message.Replace("\\", ""));
                    return "no";
                }
                finally
                {
                    // Runs on both paths, so the first decoded image is released before the stream
                    // is read again.
                    myGraphic.Dispose(); myThumbnail.Dispose(); bitMap.Dispose();
                }

                string smallPath = clsJavaScript.page.Server.MapPath("~/upload/") + fileName;
                hpf.InputStream.Position = 0;//the first decode read the stream to its end
                System.Drawing.Image bitMap2 = System.Drawing.Image.FromStream(hpf.InputStream, true);

                double dw, dh;
                dw = 120; dh = 100;

                try
                {
                    // Thumbnail bounds are the requested size itself, without the fivefold
                    // scaling. A zero, missing or null entry falls back to 120 by 100.
                    dw = System.Convert.ToDouble(intWh[0]);
                    if (dw == 0)
                    {
                        dw = 120;
                    }
                }
                catch
                {
                    dw = 120;
                }
                try
                {
                    dh = System.Convert.ToDouble(intWh[1]);
                    if (dh == 0)
                    {
                        dh = 100;
                    }
                }
                catch
                {
                    dh = 100;
                }




                double x, y;
                // Landscape images take the full bound width; portrait or square ones take the
                // full bound height, and the other side is scaled in floating point. Small images
                // are enlarged too. 800x400 into 120x100 gives 120x60, and 300x600 gives 50x100.
                if (bitMap2.Width > bitMap2.Height)
                {
                    x = dw;//图片最大长度
                    y = bitMap2.Height * (x / bitMap2.Width);
                }
                else
                {
                    y = dh;
                    x = bitMap2.Width * (y / bitMap2.Height);
                }
                // The clamps can change the aspect ratio: 800x700 into 120x50 first gives 120x105,
                // then the height is cut to 50 while the width stays 120.
                if (x > dw) x = dw;//图片最大长度
                if (y > dh) y = dh;

                // The casts truncate, so 59.9 pixels becomes 59.
                System.Drawing.Size newSize2 = new System.Drawing.Size((int)x, (int)y);
                System.Drawing.Image myThumbnail2 = new System.Drawing.Bitmap(newSize2.Width, newSize2.Height);
                System.Drawing.Graphics myGraphic2 =
                    System.Drawing.Graphics.FromImage(myThumbnail2);

                //高品质插值 
                myGraphic2.InterpolationMode =
                    System.Drawing.Drawing2D.InterpolationMode.High;
                //高品质，低速度，呈现  
                myGraphic2.SmoothingMode =
                    System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                //清除画板 
                myGraphic2.Clear(System.Drawing.Color.White);
                //画图片 
                myGraphic2.DrawImage(bitMap2,
                    new System.Drawing.Rectangle(0, 0,
                    myThumbnail2.Width, myThumbnail2.Height),
                    new System.Drawing.Rectangle(0, 0,
                    bitMap2.Width, bitMap2.Height),
                    System.Drawing.GraphicsUnit.Pixel);


                try
                {
                    switch (hpf.ContentType.ToLower())
                    {
                        case ("image/pjpeg"): myThumbnail2.Save(smallPath, System.Drawing.Imaging.ImageFormat.Jpeg); break;
                        case ("image/jpeg"): myThumbnail2.Save(smallPath, System.Drawing.Imaging.ImageFormat.Jpeg); break;
                        case ("image/gif"): myThumbnail2.Save(smallPath, System.Drawing.Imaging.ImageFormat.Gif); break;
                        case ("image/x-png"): case ("image/png"): myThumbnail2.Save(smallPath, System.Drawing.Imaging.ImageFormat.Png); break;
                        case ("image/bmp"): myThumbnail2.Save(smallPath, System.Drawing.Imaging.ImageFormat.Bmp); break;
                    }
                }
                catch (Exception errImg) { clsJavaScript.Show("保存缩略图失败" + errImg.Message.Replace("\\", "")); return "no"; }
                finally { myGraphic2.Dispose(); myThumbnail2.Dispose(); bitMap2.Dispose(); }


                // Only the thumbnail path is returned. The large image's path is built from the
                // same parts without Small_.
                strReturn = ("upload/" + fileName);
            }
            return strReturn;
        }

        public static string updateImg(HttpPostedFile hpf, string strFileName, int[,] intWh)
        {
            string strDw = "0";
            string strDh = "0";
            // intWh must be at least 2x2. Row 0 is the thumbnail bound (width, height) and row 1
            // the large-image bound. A smaller array throws here, before any file work, straight
            // to the caller.
            strDw = intWh[0, 0].ToString();
            strDh = intWh[0, 1].ToString();
            string strReturn = "";
            string[] arrNewName = hpf.FileName.Split('\\');
            string fileExt = arrNewName[arrNewName.Length - 1].ToLower(); //文件扩展名
            string[] arrNewExt = fileExt.Split('.');
            fileExt = arrNewExt[arrNewExt.Length - 1];
            string fileName = "";
            if (hpf.FileName.Length < 1)
            {
                strReturn = ("请选择您要上传的图片");
                return strReturn;
            }
            else
            {
                string strFileNm = "";

                clsFileOperations.newFolder(clsJavaScript.page.Server.MapPath("~/upload/" + DateTime.Now.Year.ToString()));
                clsFileOperations.newFolder(clsJavaScript.page.Server.MapPath("~/upload/" + DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString()));

                strFileNm = DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString() + "/" + DateTime.Now.ToString("ddHHssffff") + strFileName;

                fileName = DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString() + "/Small_" + DateTime.Now.ToString("ddHHssffff") + strFileName + "." + fileExt;

                fileExt = strFileNm + "." + fileExt;




                string bigPath = clsJavaScript.page.Server.MapPath("~/upload/") + fileExt;//大图路径
                System.Drawing.Image bitMap = System.Drawing.Image.FromStream(hpf.InputStream, true);
                int maxWidth = 360;
                int maxHight = 300;

                // Row 1 is used exactly as given, with no fivefold scaling and no default, unlike
                // the int[] overload. This overload also has no watermark step.
                maxWidth = intWh[1,0];
                maxHight = intWh[1,1];

                int newWidth;
                int newHight;
                if (bitMap.Width > maxWidth)
                {
                    newWidth = maxWidth;
                    newHight = (bitMap.Height) * maxWidth / bitMap.Width;
                }
                else
                {
                    newWidth = bitMap.Width;
                    newHight = bitMap.Height;
                }
                if (newHight > maxHight)
                {
                    newHight = maxHight;
                    newWidth = (bitMap.Width) * maxHight / bitMap.Height;
                }

                System.Drawing.Image myThumbnail = new System.Drawing.Bitmap(newWidth, newHight);
                System.Drawing.Graphics myGraphic = System.Drawing.Graphics.FromImage(myThumbnail);
                //高品质插值          
                myGraphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                //高品质，低速度，呈现                                  
                myGraphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                //清除画板                        
                myGraphic.Clear(System.Drawing.Color.White);
                //画图片                                           
                myGraphic.DrawImage(bitMap, new System.Drawing.Rectangle(0, 0, myThumbnail.Width, myThumbnail.Height), new System.Drawing.Rectangle(0, 0, bitMap.Width, bitMap.Height), System.Drawing.GraphicsUnit.Pixel);
                try
                {
                    switch (hpf.ContentType.ToLower())
                    {
                        case ("image/pjpeg"): myThumbnail.Save(bigPath, System.Drawing.Imaging.ImageFormat.Jpeg); break;
                        case ("image/jpeg"): myThumbnail.Save(bigPath, System.Drawing.Imaging.ImageFormat.Jpeg); break;
                        case ("image/gif"): myThumbnail.Save(bigPath, System.Drawing.Imaging.ImageFormat.Gif); break;
                        case ("image/x-png"): case ("image/png"): myThumbnail.Save(bigPath, System.Drawing.Imaging.ImageFormat.Png); break;
                        case ("image/bmp"): myThumbnail.Save(bigPath, System.Drawing.Imaging.ImageFormat.Bmp); break;
                    }
                }
                catch (Exception errImg)
                {
                    clsJavaScript.Show("保存大图失败" + errImg.Message.Replace("\\", ""));
                    return "no";
                }
                finally
                {
                    myGraphic.Dispose(); myThumbnail.Dispose(); bitMap.Dispose();
                }

                string smallPath = clsJavaScript.page.Server.MapPath("~/upload/") + fileName;
                hpf.InputStream.Position = 0;//the first decode read the stream to its end
                System.Drawing.Image bitMap2 = System.Drawing.Image.FromStream(hpf.InputStream, true);

                double dw, dh;
                dw = 120; dh = 100;
                
                try
                {
                    // Row 0 passes through strings here, then the same 120 by 100 defaults apply
                    // when a value is zero.
                    dw = System.Convert.ToDouble(strDw);
                    if (dw == 0)
                    {
                        dw = 120;
                    }
                }
                catch
                {
                    dw = 120;
                }
                try
                {
                    dh = System.Convert.ToDouble(strDh);
                    if (dh == 0)
                    {
                        dh = 100;
                    }
                }
                catch
                {
                    dh = 100;
                }




                double x, y;
                if (bitMap2.Width > bitMap2.Height)
                {
                    x = dw;//图片最大长度
                    y = bitMap2.Height * (x / bitMap2.Width);
                }
                else
                {
                    y = dh;
                    x = bitMap2.Width * (y / bitMap2.Height);
                }
                if (x > dw) x = dw;//图片最大长度
                if (y > dh) y = dh;

                System.Drawing.Size newSize2 = new System.Drawing.Size((int)x, (int)y);
                System.Drawing.Image myThumbnail2 = new System.Drawing.Bitmap(newSize2.Width, newSize2.Height);
                System.Drawing.Graphics myGraphic2 =
                    System.Drawing.Graphics.FromImage(myThumbnail2);

                //高品质插值 
                myGraphic2.InterpolationMode =
                    System.Drawing.Drawing2D.InterpolationMode.High;
                //高品质，低速度，呈现  
                myGraphic2.SmoothingMode =
                    System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                //清除画板 
                myGraphic2.Clear(System.Drawing.Color.White);
                //画图片 
                myGraphic2.DrawImage(bitMap2,
                    new System.Drawing.Rectangle(0, 0,
                    myThumbnail2.Width, myThumbnail2.Height),
                    new System.Drawing.Rectangle(0, 0,
                    bitMap2.Width, bitMap2.Height),
                    System.Drawing.GraphicsUnit.Pixel);


                try
                {
                    switch (hpf.ContentType.ToLower())
                    {
                        case ("image/pjpeg"): myThumbnail2.Save(smallPath, System.Drawing.Imaging.ImageFormat.Jpeg); break;
                        case ("image/jpeg"): myThumbnail2.Save(smallPath, System.Drawing.Imaging.ImageFormat.Jpeg); break;
                        case ("image/gif"): myThumbnail2.Save(smallPath, System.Drawing.Imaging.ImageFormat.Gif); break;
                        case ("image/x-png"): case ("image/png"): myThumbnail2.Save(smallPath, System.Drawing.Imaging.ImageFormat.Png); break;
                        case ("image/bmp"): myThumbnail2.Save(smallPath, System.Drawing.Imaging.ImageFormat.Bmp); break;
                    }
                }
                catch (Exception errImg) { clsJavaScript.Show("保存缩略图失败" + errImg.Message.Replace("\\", "")); return "no"; }
                finally { myGraphic2.Dispose(); myThumbnail2.Dispose(); bitMap2.Dispose(); }


                strReturn = ("upload/" + fileName);
            }
            return strReturn;
        }

        public static string FileImg(string strFileName, HttpPostedFile hpf)
        {

            try
            {
                // Saves the upload exactly as received to strFileName, a physical path. A failure
                // returns "no " with a space before the message.
                hpf.SaveAs(strFileName);

                return "ok";

            }
            catch (Exception errImg)
            {
                return "no " + errImg.Message;
            }
        }
        public static string FileImg(HttpPostedFile hpf)
        {

            string[] strName = hpf.FileName.Split('\\');
            // Dots become slashes and the last slash-separated piece is taken, which leaves the
            // text after the last dot: "a.b.PNG" gives "PNG". A name with no dot yields the whole
            // file name.
            string strName2 = strName[strName.Length - 1].Replace(".", "/");
            
            string strFileName = DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString() + "/" + DateTime.Now.ToString("ddHHssffff");
            // The stamp contains no hyphen, so this replacement leaves it unchanged.
            strFileName = strFileName.Replace("-", "/");
            
            // The folders are created before the extension check, so a rejected file still leaves
            // them in place.
            clsFileOperations.newFolder(clsJavaScript.page.Server.MapPath("~/upload/" + DateTime.Now.Year.ToString()));
            clsFileOperations.newFolder(clsJavaScript.page.Server.MapPath("~/upload/" + DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString()));

            string[] strName3 = strName2.Split('/');
            // The extension is lowercased only for the check below. The saved name keeps the
            // original case, e.g. upload/<year>/<month>/<stamp>.PNG. The content type is not
            // consulted here.
            strName2 = "~/upload/" + strFileName + "." + strName3[strName3.Length - 1];
            //only image files are saved under the site
            if (Array.IndexOf(new string[] { "jpg", "jpeg", "gif", "png", "bmp" }, strName3[strName3.Length - 1].ToLower()) < 0)
            {
                return "no";
            }
            try
            {
                hpf.SaveAs(clsJavaScript.page.Server.MapPath(strName2));

                // Returns the site-relative path without the leading ~/.
                return strName2.Replace("~/", "");

            }
            catch (Exception errImg)
            {
                return "no" + errImg.Message;
            }
        }
    }
}
