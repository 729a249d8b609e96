/*
 * Opens an RFCOMM link to the device with the given MAC address and turns its byte stream into
 * text packets. ConnectTo publishes the connected socket in socketBluetooth from a background
 * thread, and getDataFromDevice is polled to read up to 256 bytes a call into the unfinished
 * packet. A failed read or a closed stream closes the socket and clears socketBluetooth, so
 * ConnectTo has to be called again before data flows.
 */
using System;
using System.Text;
using System.Threading;
using Android.Bluetooth;
using Android.Content;

namespace FCMNotifications
{
    /// <summary>
    /// The serial link to the Bluetooth scale. A packet ends with CR or LF; the last whole packet
    /// stays in v_pacotePronto until the activity clears it.
    /// </summary>
    public class BluetoothManager
    {
        /// <summary>
        /// The standard Serial Port Profile UUID, used to ask the device for its serial RFCOMM
        /// channel.
        /// </summary>
        static readonly Java.Util.UUID SerialPortServiceId = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        public BluetoothSocket socketBluetooth;
        public string v_pacotePronto = "";

        readonly string macAddress;
        readonly object readLock = new object();
        readonly StringBuilder packet = new StringBuilder();
        /// <summary>
        /// 1 while a connection attempt runs and 0 otherwise; it is swapped with Interlocked so two
        /// calls at once cannot both start a thread.
        /// </summary>
        int connecting;

        public BluetoothManager(Context context, string mac)
        {
            macAddress = mac;
        }

        /// <summary>
        /// Connects off the UI thread; a call while a connection is being made is ignored.
        /// </summary>
        public void ConnectTo()
        {
            if (Interlocked.Exchange(ref connecting, 1) == 1)
            {
                return;
            }
            new Thread(() =>
            {
                try
                {
                    var device = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(macAddress);
                    var socket = device.CreateRfcommSocketToServiceRecord(SerialPortServiceId);
                    // Connect blocks until the link is up or fails, which is why this runs on its
                    // own thread; a failure also sets socketBluetooth to null, even if an earlier
                    // socket was stored there.
                    socket.Connect();
                    socketBluetooth = socket;
                }
                catch
                {
                    socketBluetooth = null;
                }
                finally
                {
                    connecting = 0;
                }
            }) { IsBackground = true }.Start();
        }

        public string getDataFromDevice()
        {
            lock (readLock)
            {
                var socket = socketBluetooth;
                if (socket == null || !socket.IsConnected)
                {
                    // With no link it sleeps 100 ms so a polling loop does not spin, and it
                    // returns the last packet, which may be stale, rather than an empty string.
                    Thread.Sleep(100);
                    return v_pacotePronto;
                }
                try
                {
                    var buffer = new byte[256];
                    int count = socket.InputStream.Read(buffer, 0, buffer.Length);
                    if (count <= 0)
                    {
                        throw new System.IO.IOException("the scale closed the link");
                    }
                    foreach (char c in Encoding.ASCII.GetString(buffer, 0, count))
                    {
                        // Example: the bytes "12.5\r\n3" set v_pacotePronto to "12.5", add no
                        // empty packet between CR and LF, and leave "3" in packet for the next
                        // call.
                        if (c == '\r' || c == '\n')
                        {
                            if (packet.Length > 0)
                            {
                                v_pacotePronto = packet.ToString();
                                packet.Clear();
                            }
                        }
                        else
                        {
                            packet.Append(c);
                        }
                    }
                    return v_pacotePronto;
                }
                catch
                {
                    socket.Close();
                    socketBluetooth = null;
                    return "";
                }
            }
        }
    }
}
