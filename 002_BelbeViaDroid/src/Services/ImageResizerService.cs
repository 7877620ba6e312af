using System;
using System.IO;
using Android.Graphics;
using BelbeVia.Infrastructure;

namespace BelbeVia.Droid.Services
{
    /// <summary>
    /// Scales an image down to fit within width x height, keeping its proportions, and encodes it
    /// as JPEG. Images that already fit, and bytes that are no image, are returned as they are.
    /// </summary>
    public class ImageResizerService : IImageResizerService
    {
        public byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            using (var originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length))
            {
                if (originalImage == null)
                    return imageData;

                var scale = Math.Min(width / originalImage.Width, height / originalImage.Height);
                if (scale >= 1)
                    return imageData;

                var newWidth = Math.Max(1, (int)(originalImage.Width * scale));
                var newHeight = Math.Max(1, (int)(originalImage.Height * scale));
                using (var resizedImage = Bitmap.CreateScaledBitmap(originalImage, newWidth, newHeight, true))
                using (var ms = new MemoryStream())
                {
                    resizedImage.Compress(Bitmap.CompressFormat.Jpeg, 90, ms);
                    return ms.ToArray();
                }
            }
        }
    }
}
