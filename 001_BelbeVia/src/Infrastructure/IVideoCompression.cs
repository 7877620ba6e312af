/*
 * Compresses a video from an input path to an output path and reports success.
 */
using System.Threading.Tasks;

namespace BelbeVia.Infrastructure
{
    public interface IVideoCompression
    {
        Task<bool> CompressFile(string inputPath, string outputPath);
    }
}
