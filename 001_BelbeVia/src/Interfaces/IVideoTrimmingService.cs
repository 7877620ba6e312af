/*
 * Trims a clip that starts at startMS and runs lengthMS milliseconds into a new file, reporting
 * success.
 */
using System.Threading.Tasks;

namespace BelbeVia.Interfaces
{
    public interface IVideoTrimmingService
    {
        Task<bool> TrimAsync(int startMS, int lengthMS, string inputPath, string outputPath);
    }
}
