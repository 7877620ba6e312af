// Stand-in for Xamarin.Essentials.MediaPicker and FileResult: picks come from a queue a test or host fills; an empty queue means the user cancelled.
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        // Each pick or capture takes the next file; null when the queue is empty.
        public static ConcurrentQueue<FileResult> Queue { get; } = new ConcurrentQueue<FileResult>();

        public static Task<FileResult> PickVideoAsync() => Task.FromResult(Next());

        public static Task<FileResult> CaptureVideoAsync() => Task.FromResult(Next());

        static FileResult Next() => Queue.TryDequeue(out var file) ? file : null;
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }
}
