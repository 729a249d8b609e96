using System;
using System.IO;
using Android.Graphics;

namespace FCMNotifications
{
    /// <summary>
    /// Turns a picked picture into the Base64 text that saveimg.asp takes, and back to bytes.
    /// </summary>
    public static class ConvertOptions
    {
        public static string ConvertToBase64(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, MainActivity.compressNumber, stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public static byte[] ConvertToByteArray(string base64Image)
        {
            return Convert.FromBase64String(base64Image);
        }
    }
}
