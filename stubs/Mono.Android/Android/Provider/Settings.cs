// Stand-in for Android.Provider.Settings.Secure: the device's secure settings, of which the app reads its Android id.
using System;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            // The Android id: 16 hex digits, stable for this machine.
            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;
                using (var sha = SHA256.Create())
                {
                    var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                    return BitConverter.ToString(hash, 0, 8).Replace("-", "").ToLowerInvariant();
                }
            }
        }
    }
}
