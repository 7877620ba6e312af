/*
 * Resizes encoded image bytes to a target width and height, both given as floats.
 */
namespace BelbeVia.Infrastructure
{
    public interface IImageResizerService
    {
        byte[] ResizeImage(byte[] imageData, float width, float height);
    }
}
