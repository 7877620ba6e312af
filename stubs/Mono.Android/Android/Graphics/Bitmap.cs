// Stand-in for Android.Graphics.Bitmap and BitmapFactory: decoding, scaling and encoding images, handed on to SkiaSharp.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        readonly SKBitmap bitmap;

        internal Bitmap(SKBitmap bitmap) => this.bitmap = bitmap;

        public int Width => bitmap.Width;

        public int Height => bitmap.Height;

        /// <summary>
        /// With filter on, SkiaSharp's medium quality is used here, so pixels may differ slightly
        /// from Android's bilinear scaling.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new Bitmap(src.bitmap.Resize(new SKImageInfo(dstWidth, dstHeight), filter ? SKFilterQuality.Medium : SKFilterQuality.None));

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(format.Format, quality))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                bitmap.Dispose();
            base.Dispose(disposing);
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(SKEncodedImageFormat format) => Format = format;

            internal SKEncodedImageFormat Format { get; }

            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
        }
    }

    public static class BitmapFactory
    {
        // Null when the bytes are not an image, as on Android.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            using (var stream = new MemoryStream(data, offset, length, false))
            {
                var bitmap = SKBitmap.Decode(stream);
                return bitmap == null ? null : new Bitmap(bitmap);
            }
        }
    }
}
