// Stand-in for the rest of Mono.Android the app touches: colours, bitmaps holding their bytes,
// logging, Base64, the media player, Uri, system settings, the media store, Bluetooth sockets
// (a TCP address from FCM_BLUETOOTH stands for the scale) and Android's own resource ids.
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using Android.Content;
using Android.Emulation;

namespace Android
{
    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItemMultipleChoice = 17367059;
        }

        public static class Drawable
        {
            public const int IcDialogAlert = 17301543;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class Extensions
    {
        /// <summary>
        /// Gives null when the object is not a T, where Xamarin's JavaCast throws.
        /// </summary>
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : class => instance as T;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly uint argb;
        public Color(uint argb) { this.argb = argb; }
        public static Color Red => new Color(0xFFFF0000);
        public static Color White => new Color(0xFFFFFFFF);
        public static Color Black => new Color(0xFF000000);
        public static Color Gray => new Color(0xFF888888);
        public static Color Yellow => new Color(0xFFFFFF00);

        public static Color ParseColor(string text)
        {
            if (text == null || !text.StartsWith("#") || (text.Length != 7 && text.Length != 9))
                throw new ArgumentException("Unknown color " + text);
            var value = uint.Parse(text.Substring(1), NumberStyles.HexNumber);
            return new Color(text.Length == 7 ? 0xFF000000 | value : value);
        }

        public override string ToString() => "#" + argb.ToString("X8");
    }

    public class Bitmap : Java.Lang.Object
    {
        internal byte[] Bytes;
        public int Width { get; internal set; }
        public int Height { get; internal set; }

        public enum CompressFormat { Jpeg, Png }

        /// <summary>
        /// Only Width and Height change and the source bytes are shared unscaled, where Android
        /// makes a new bitmap with scaled pixels.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap source, int width, int height, bool filter)
            => new Bitmap { Bytes = source.Bytes, Width = width, Height = height };

        /// <summary>Writes the bytes the bitmap holds: no image is re-encoded here.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            stream.Write(Bytes, 0, Bytes.Length);
            return true;
        }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Copies the raw bytes without decoding them, so Width and Height stay 0 and bad data
        /// still gives a bitmap, where Android decodes and returns null for data it cannot decode.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            return new Bitmap { Bytes = bytes };
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Writes nothing and returns 0, where Android writes to the log.
        /// </summary>
        public static int Debug(string tag, string format, params object[] args) => 0;
    }

    public enum Base64Flags { Default = 0 }

    public static class Base64
    {
        public static byte[] Decode(string text, Base64Flags flags) => Convert.FromBase64String(text);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// A fixed width, not the screen's.
        /// </summary>
        public int WidthPixels { get; } = 1080;
    }
}

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the resource id, and Start plays nothing.
        /// </summary>
        public static MediaPlayer Create(Context context, int resid) => new MediaPlayer();
        public void Start() { }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string text) => new Uri(text ?? throw new ArgumentNullException(nameof(text)));
        public string Path => new System.Uri(text).LocalPath;
        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Global
        {
            public const string AutoTime = "auto_time";

            /// <summary>Automatic time is on (1) unless the setting FCM_AUTOTIME says otherwise.</summary>
            public static int GetInt(ContentResolver resolver, string name, int def)
                => name == AutoTime ? int.Parse(Phone.Setting("FCM_AUTOTIME", "1")) : def;
        }
    }

    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                public static Android.Graphics.Bitmap GetBitmap(ContentResolver resolver, Android.Net.Uri uri)
                {
                    var bytes = File.ReadAllBytes(uri.Path);
                    return Android.Graphics.BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                }
            }
        }
    }
}

namespace Android.Bluetooth
{
    public class BluetoothAdapter : Java.Lang.Object
    {
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();
        public BluetoothDevice GetRemoteDevice(string address) => new BluetoothDevice(address);
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string address) { Address = address; }
        public string Address { get; }
        /// <summary>
        /// The uuid is ignored.
        /// </summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket();
    }

    /// <summary>A serial link to the device: a TCP connection to the address FCM_BLUETOOTH names.</summary>
    public class BluetoothSocket : Java.Lang.Object
    {
        TcpClient client;

        public bool IsConnected => client?.Connected == true;
        public Stream InputStream => client.GetStream();

        public void Connect()
        {
            var address = Phone.Setting("FCM_BLUETOOTH") ?? throw new Java.IO.IOException("read failed, socket might closed or timeout");
            var parts = address.Split(':');
            try
            {
                client = new TcpClient(parts[0], int.Parse(parts[1]));
            }
            catch (SocketException e)
            {
                throw new Java.IO.IOException(e.Message);
            }
        }

        public void Close() => client?.Close();
    }
}
