using System.IO;
using Android.Graphics;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace DorteTec.Tests.Device
{
    public class AndroidDeviceTests
    {
        [Fact]
        public void DistanceBetweenIsTheWgs84GeodesicDistance()
        {
            // Vincenty's own test line: Flinders Peak to Buninyong, 54972.271 m, initial bearing 306°52'05.37".
            var results = new float[2];
            Android.Locations.Location.DistanceBetween(-37.9510334167, 144.4248678889, -37.6528211389, 143.9264955278, results);
            Assert.Equal(54972.271, results[0], 0.05);
            Assert.Equal(306.8681583 - 360, results[1], 0.001);
        }

        [Fact]
        public void BitmapDecodesScalesAndCompressesToJpeg()
        {
            var png = new MemoryStream();
            using (var image = new Image<Rgba32>(40, 20, new Rgba32(200, 30, 30))) image.SaveAsPng(png);

            var bitmap = BitmapFactory.DecodeByteArray(png.ToArray(), 0, (int)png.Length);
            Assert.Equal((40, 20), (bitmap.Width, bitmap.Height));
            var scaled = Bitmap.CreateScaledBitmap(bitmap, 10, 30, false);
            var jpeg = new MemoryStream();
            Assert.True(scaled.Compress(Bitmap.CompressFormat.Jpeg, 50, jpeg));

            using var decoded = Image.Load<Rgba32>(jpeg.ToArray(), out var format);
            Assert.Equal("JPEG", format.Name);
            Assert.Equal((10, 30), (decoded.Width, decoded.Height));
            Assert.InRange(decoded[5, 15].R, 180, 220);
            Assert.Null(BitmapFactory.DecodeByteArray(new byte[] { 1, 2, 3 }, 0, 3));
        }
    }
}
