// Stand-in for Xamarin.Essentials.SecureStorage: key/value pairs kept in a file of the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Entries are kept as base64 text in a plain file here, not encrypted with the Android
    /// keystore as Xamarin.Essentials does, and there is no RemoveAll.
    /// </summary>
    public static class SecureStorage
    {
        static readonly object gate = new object();

        static string StorePath => Path.Combine(FileSystem.AppDataDirectory, "securestorage.dat");

        public static Task<string> GetAsync(string key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (gate)
                return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (value == null) throw new ArgumentNullException(nameof(value));
            lock (gate)
            {
                var all = Load();
                all[key] = value;
                Save(all);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (gate)
            {
                var all = Load();
                if (!all.Remove(key)) return false;
                Save(all);
                return true;
            }
        }

        // One line per entry: base64(key) TAB base64(value).
        static Dictionary<string, string> Load()
        {
            var all = new Dictionary<string, string>();
            if (!File.Exists(StorePath)) return all;
            foreach (var line in File.ReadAllLines(StorePath))
            {
                var tab = line.IndexOf('\t');
                if (tab < 0) continue;
                all[Decode(line.Substring(0, tab))] = Decode(line.Substring(tab + 1));
            }
            return all;
        }

        static void Save(Dictionary<string, string> all)
        {
            var lines = new List<string>();
            foreach (var pair in all)
                lines.Add(Encode(pair.Key) + "\t" + Encode(pair.Value));
            var temp = StorePath + ".tmp";
            File.WriteAllLines(temp, lines);
            if (File.Exists(StorePath)) File.Replace(temp, StorePath, null);
            else File.Move(temp, StorePath);
        }

        static string Encode(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        static string Decode(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));
    }
}
