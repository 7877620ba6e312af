using System;
using System.Net.Http;
using System.Threading.Tasks;
using BelbeVia.Helpers;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;

namespace BelbeVia.Infrastructure
{
    public class FileDownloadService : IFileDownloadService
    {
        private IFileHelper _fileHelper;

        public FileDownloadService(IFileHelper fileHelper)
        {
            _fileHelper = fileHelper;
        }
        /// <summary>
        /// A URL ending in ".pdf" (case-sensitive) is downloaded and opened in the app. Any other
        /// URL is handed to the system launcher. An HTTP error status makes the method return
        /// false without saving the file.
        /// </summary>
        public async Task<bool> DownloadFile(string url, string fileName)
        {
            try
            {
                if (url.EndsWith(".pdf"))
                {
                    // This uses a separate HttpClient rather than the API client, so no Community
                    // or Authorization headers are sent.
                    using(var httpClient = new HttpClient())
                    {
                        var response = await httpClient.GetAsync(url);
                        if (!response.IsSuccessStatusCode)
                            return false;
                        var stream = await response.Content.ReadAsStreamAsync();

                        await _fileHelper.SaveAndOpenFile(stream,fileName);

                        return true;

                    }
                }
                else
                    await Launcher.OpenAsync(new Uri(url));
                return true;
            }
            catch (Exception e)
            {
                e.Log();
                return false;
            }
        }
    }
}
