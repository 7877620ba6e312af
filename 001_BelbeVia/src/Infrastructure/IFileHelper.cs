/*
 * Asynchronously writes a stream to a named file and then opens that file.
 */
using System.IO;
using System.Threading.Tasks;

namespace BelbeVia.Infrastructure
{
    public interface IFileHelper
    {
        Task SaveAndOpenFile(Stream stream, string fileName);
    }
}
