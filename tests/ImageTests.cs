/*
 * Checks the two shuiyin watermark calls on solid-colour PNGs in a temporary folder per instance.
 * Each call changes the photo file in place, and the test then reads pixels back from it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;
using MiteTo.image;

namespace MiteTo.Tests
{
    public class ImageTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "mitetoimg" + Guid.NewGuid().ToString("N"));

        public ImageTests() { Directory.CreateDirectory(root); }

        public void Dispose() { Directory.Delete(root, true); }

        string Picture(string name, int width, int height, Color color)
        {
            string path = Path.Combine(root, name);
            using (var bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp)) g.Clear(color);
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void ImageWatermarkFallsInTheLowerRightCorner()
        {
            string photo = Picture("photo.png", 200, 100, Color.White);
            // A 20×10 red mark on a 200×100 white photo lands near the bottom-right. Red at
            // (175,85), white at (165,85) to its left and white at (195,95) in the corner margin.
            // The call answers "1" and overwrites the photo rather than writing photo1.png.
            Assert.Equal("1", shuiyin.imgSy(photo, Picture("mark.png", 20, 10, Color.Red)));
            Assert.False(File.Exists(Path.Combine(root, "photo1.png")));
            using (var bmp = new Bitmap(photo))
            {
                Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(175, 85).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(165, 85).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(195, 95).ToArgb());
            }
            // A missing mark file gives an answer starting with 0 instead of an exception.
            Assert.StartsWith("0", shuiyin.imgSy(photo, Path.Combine(root, "none.png")));
        }

        [Fact]
        public void TextWatermarkIsDrawnAtTheGivenPlace()
        {
            string photo = Picture("text.png", 200, 100, Color.White);
            // The scan counts strongly blue pixels (B > 200, R < 100). More than 20 must lie where
            // x ≥ 100 and y ≥ 50 and none elsewhere, so the text is drawn from the place given by
            // 50 and 100 only.
            Assert.Equal("1", shuiyin.fontSy(photo, " MITE ", Color.Blue, 50, 100, 14));
            int blueRight = 0, blueElsewhere = 0;
            using (var bmp = new Bitmap(photo))
                for (int x = 0; x < 200; x++)
                    for (int y = 0; y < 100; y++)
                        if (bmp.GetPixel(x, y).B > 200 && bmp.GetPixel(x, y).R < 100)
                        {
                            if (x >= 100 && y >= 50) blueRight++; else blueElsewhere++;
                        }
            Assert.True(blueRight > 20);
            Assert.Equal(0, blueElsewhere);
        }
    }
}
