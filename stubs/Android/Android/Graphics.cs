// Stand-in for Android.Graphics: Bitmap and BitmapFactory, decoding, scaling and compressing through SixLabors.ImageSharp.
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace Android.Graphics
{
    /// <summary>A decoded image in memory (RGBA pixels).</summary>
    public class Bitmap : Java.Lang.Object
    {
        public enum CompressFormat { Jpeg, Png }

        internal Bitmap(Image<Rgba32> image) { Image = image; }

        internal Image<Rgba32> Image { get; private set; }
        public int Width => Image.Width;
        public int Height => Image.Height;
        /// <summary>What the bitmap shows when it was drawn from text (a map icon's label), for the screen; else null.</summary>
        public string Description { get; internal set; }

        /// <summary>A new bitmap of that size; filter: bilinear, else nearest neighbour (as Android).</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
            => new Bitmap(src.Image.Clone(x => x.Resize(dstWidth, dstHeight, filter ? KnownResamplers.Triangle : KnownResamplers.NearestNeighbor)));

        /// <summary>Writes the bitmap to the stream as JPEG (quality 0-100) or PNG (lossless, quality ignored).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (format == CompressFormat.Jpeg) Image.Save(stream, new JpegEncoder { Quality = System.Math.Clamp(quality, 1, 100) });
            else Image.Save(stream, new PngEncoder());
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            Image?.Dispose();
            Image = null;
        }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
        }

        /// <summary>The decoded image, or null when the data is not an image.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeStream(new MemoryStream(data, offset, length));

        public static Bitmap DecodeStream(Stream stream)
        {
            try { return new Bitmap(SixLabors.ImageSharp.Image.Load<Rgba32>(stream)); }
            catch (UnknownImageFormatException) { return null; }
            catch (InvalidImageContentException) { return null; }
        }
    }
}
