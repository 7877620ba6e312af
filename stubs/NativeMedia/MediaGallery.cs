// Stand-in for NativeMedia.MediaGallery: each pick takes the next set of file paths from a queue a test or host fills; an empty queue or set means the user cancelled.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace NativeMedia
{
    public static class MediaGallery
    {
        // One entry per pick: the paths of the files the user chooses.
        public static ConcurrentQueue<string[]> Queue { get; } = new ConcurrentQueue<string[]>();

        public static Task<MediaPickResult> PickAsync(MediaPickRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            var paths = Queue.TryDequeue(out var picked) ? picked : new string[0];
            var files = paths.Take(request.SelectionLimit).Select(p => (IMediaFile)new PickedFile(p)).ToList();
            return Task.FromResult(new MediaPickResult(files));
        }

        class PickedFile : IMediaFile
        {
            readonly string path;

            public PickedFile(string path) => this.path = path;

            public string NameWithoutExtension => Path.GetFileNameWithoutExtension(path);
            public string Extension => Path.GetExtension(path).TrimStart('.');

            public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(path));

            // The file holds nothing; each stream it opened belongs to its caller.
            public void Dispose()
            {
            }
        }
    }

    public class MediaPickRequest
    {
        // The queued files are taken as they are, whatever types are asked for.
        public MediaPickRequest(int selectionLimit, params MediaFileType[] types) => SelectionLimit = selectionLimit;

        public int SelectionLimit { get; }
        public System.Drawing.Rectangle PresentationSourceBounds { get; set; }
        public bool UseCreateChooser { get; set; }
        public string Title { get; set; }
    }

    public enum MediaFileType
    {
        Image
    }

    public class MediaPickResult
    {
        public MediaPickResult(IEnumerable<IMediaFile> files) => Files = files;

        public IEnumerable<IMediaFile> Files { get; }
    }

    public interface IMediaFile : IDisposable
    {
        string NameWithoutExtension { get; }
        string Extension { get; }
        Task<Stream> OpenReadAsync();
    }
}
