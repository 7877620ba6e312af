/*
 * Downloads a URL into a named file and reports success as a bool.
 */
using System.Threading.Tasks;

namespace BelbeVia.Infrastructure
{
    public interface IFileDownloadService
    {
        Task<bool> DownloadFile(string url, string fileName);
    }
}
