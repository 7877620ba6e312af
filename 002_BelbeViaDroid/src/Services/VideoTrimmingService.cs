// Stand-in for the video trimming on Android: the output is a copy of the input (no media codecs run here) whose movie
// header (an MP4's moov/mvhd box) gives the cut's length, so the trimmed video opens with that length.
using System;
using System.IO;
using System.Text;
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
                    var bytes = File.ReadAllBytes(inputPath);
                    SetLength(bytes, 0, bytes.Length, startMS, lengthMS);
                    File.WriteAllBytes(outputPath, bytes);
                    return true;
                }
                catch (Exception ex)
                {
                    App.Logger?.Log(ex.Message);
                    return false;
                }
            });
        }

        // Walks the boxes from start to end (into moov) and sets mvhd's duration to what is left after startMS, at most lengthMS.
        static void SetLength(byte[] bytes, long start, long end, long startMS, long lengthMS)
        {
            for (var at = start; at + 8 <= end;)
            {
                var size = Read(bytes, at, 4);
                var header = 8;
                if (size == 1)
                {
                    size = Read(bytes, at + 8, 8);
                    header = 16;
                }
                else if (size == 0)
                    size = end - at;
                var type = Encoding.ASCII.GetString(bytes, (int)at + 4, 4);
                if (type == "moov")
                    SetLength(bytes, at + header, at + size, startMS, lengthMS);
                else if (type == "mvhd")
                {
                    // Version 1 has 64-bit times: timescale, then duration, after the creation and modification times.
                    var width = bytes[at + header] == 1 ? 8 : 4;
                    var timescale = Read(bytes, at + header + 4 + 2 * width, 4);
                    var durationAt = at + header + 8 + 2 * width;
                    var left = Math.Max(0, Read(bytes, durationAt, width) - startMS * timescale / 1000);
                    var length = Math.Min(left, lengthMS * timescale / 1000);
                    for (var i = width - 1; i >= 0; i--, length >>= 8)
                        bytes[durationAt + i] = (byte)length;
                }
                at += size;
            }
        }

        static long Read(byte[] bytes, long at, int width)
        {
            long value = 0;
            for (var i = 0; i < width; i++)
                value = value << 8 | bytes[at + i];
            return value;
        }
    }
}
