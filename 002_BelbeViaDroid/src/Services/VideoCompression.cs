// Stand-in for the video compression on Android: the output is a plain copy of the input (no media codecs run here).
using System;
using System.IO;
using System.Threading.Tasks;
using BelbeVia.Infrastructure;

namespace BelbeVia.Droid.Services
{
    public class VideoCompression : IVideoCompression
    {
        public Task<bool> CompressFile(string inputPath, string outputPath)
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
