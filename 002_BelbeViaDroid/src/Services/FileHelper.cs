using System.IO;
using System.Threading.Tasks;
using BelbeVia.Infrastructure;
using Android.Content;

namespace BelbeVia.Droid.Services
{
    /// <summary>
    /// Saves the file in the app's data folder and asks Android to show it in a viewer app.
    /// </summary>
    public class FileHelper : IFileHelper
    {
        public async Task SaveAndOpenFile(Stream stream, string fileName)
        {
            var path = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, fileName);
            using (var file = File.Create(path))
            {
                await stream.CopyToAsync(file);
            }

            var mimeType = Path.GetExtension(fileName).ToLowerInvariant() == ".pdf" ? "application/pdf" : "*/*";
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(Android.Net.Uri.Parse("file://" + path), mimeType);
            MainActivity.Instance.StartActivity(intent);
        }
    }
}
