// Stand-in for the video trimming on Android: the output is a plain copy of the input (no media codecs run here).
using System;
using System.IO;
using System.Threading.Tasks;
using BelbeVia.Interfaces;

namespace BelbeVia.Droid.Services
{
    public class VideoTrimmingService : IVideoTrimmingService
    {
        public Task<bool> TrimAsync(int startMS, int lengthMS, string inputPath, string outputPath)
        {
            return Task.Run(() =>
            {
                try
                {
                    File.Copy(inputPath, outputPath, true);
                    return true;
                }
                catch (Exception ex)
                {
                    App.Logger?.Log(ex.Message);
                    return false;
                }
            });
        }
    }
}
