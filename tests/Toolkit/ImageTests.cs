using System;
using System.IO;
using SkiaSharp;
using Topten.GuiKit;
using Xunit;

namespace Tests.Toolkit
{
    public class ImageTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so runs never share files, and Dispose removes
        /// it with its contents.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), "image-tests-" + Guid.NewGuid().ToString("N"));

        public ImageTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        void WritePng(string name, int pixels)
        {
            // A new bitmap is used as is; only its pixel size matters here.
            using (var bmp = new SKBitmap(pixels, pixels))
            using (var stm = File.Create(Path.Combine(_folder, name)))
                bmp.Encode(stm, SKEncodedImageFormat.Png, 100);
        }

        // With only 1x and 2x files, a 16 point icon asked for at scale 3 is the 2x file resized
        [Fact]
        public void AnImageAskedForAtAScaleWithNoFileOfItsOwnIsResizedToThatScale()
        {
            // A fresh name means the lookup can only find the two files written below.
            var name = "icon" + Guid.NewGuid().ToString("N");
            WritePng(name + ".png", 16);
            WritePng(name + "@2x.png", 32);

            var bmp = Image.FromFile(Path.Combine(_folder, name + ".png")).GetBitmap(3);
            // 16 points times scale 3 gives 48 pixels, and the result reports scale 3, not the 2
            // of the file it came from.
            Assert.Equal(48, bmp.PixelWidth);
            Assert.Equal(3, bmp.Scale);
        }
    }
}
