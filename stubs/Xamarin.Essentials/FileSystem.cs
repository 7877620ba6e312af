// Stand-in for Xamarin.Essentials.FileSystem: the app's data folder on this machine.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        // BELBEVIA_DATA_DIR if set, else the user's local app data + "BelbeVia"; read on each call.
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("BELBEVIA_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    dir = Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, "BelbeVia");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }
}
