/*
 * End-to-end tests of the app's background work: resending queued requests once the server
 * returns, GPS fixes and speed, a Bluetooth scale played by a local TCP listener, connection icons
 * with automatic log-off, and the idle overlay. Each test starts its own AppRun and shortens
 * timings through seed edits, passing FCM_ settings to the app.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace FCMNotifications.Tests
{
    public class BackgroundTests
    {
        /// <summary>
        /// First throws when no seed user has that chave.
        /// </summary>
        static JsonObject User(JsonObject seed, string chave) => seed["users"].AsArray().OfType<JsonObject>().First(u => (string)u["chave"] == chave);

        [Fact]
        public void OfflineQueueIsSentAgainOnceTheServerIsBack()
        {
            // The photo is 1234 zero bytes; the server's decoded "bytes" later has to match that
            // size.
            using var run = AppRun.Start(seed => User(seed, "joao")["urltime"] = 3, "FCM_GPS=-23.5,-46.6,2");
            var photo = Path.Combine(run.DataDir, "foto.jpg");
            File.WriteAllBytes(photo, new byte[1234]);
            run.SignIn();
            // With the server stopped before sending, the form's requests have to be queued in the
            // store.
            run.StopServer();
            run.Send("click Thread2");
            run.WaitForScreen(s => s.Contains("[screen] EventForm"), "the form");
            run.Send("click imageView6");
            run.Send("pick " + photo);
            FormTests.FillReading(run);
            run.Send("click button1");
            // The form queues one image, and the last DBRequests entry is its insert.asp URL.
            run.Until(() => run.Stored("ImageRequests"), a => a.Count == 1, "the queued image");
            Assert.Contains("insert.asp", (string)run.Stored("DBRequests").Last()["URLRequest"]);
            // The pending count on screen must equal every queued DBRequests entry, not only the
            // form's.
            run.WaitForScreen(s => s.Contains("saveCountTxt \"" + run.Stored("DBRequests").Count + "\""), "the pending count");

            // The new server has empty Records on the same port, so the running app reaches it
            // without a relaunch.
            run.StartServer();
            Assert.Equal("yes", (string)run.WaitForRecord("insert.asp")["new"]);
            // 1234 is the decoded length of the uploaded image, equal to the photo file.
            Assert.Equal(1234, (int)run.WaitForRecord("saveimg.asp")["bytes"]);
            // Both queues have to drain, not just the requests the server recorded.
            run.Until(() => run.Stored("DBRequests").Count + run.Stored("ImageRequests").Count, n => n == 0, "an empty queue");
            run.WaitForScreen(s => s.Contains("saveCountTxt \"0\""), "no pending request");
        }

        [Fact]
        public void GpsFixIsStoredQueuedAndItsSpeedShown()
        {
            // A speed of 10 m/s is shown as 36, that is 10 × 3.6 km/h.
            using var run = AppRun.Start(seed => seed["localization"]["second"] = 1, "FCM_GPS=-23.5,-46.6,10");
            run.SignIn();
            run.WaitForScreen(s => s.Contains("some \"36\" color=#FFFFFFFF"), "the speed in white");
            run.Send("set FCM_GPS -23.6,-46.7,20");
            // After the setting changes to 20 m/s, the screen shows 72 (20 × 3.6) in red.
            run.WaitForScreen(s => s.Contains("some \"72\" color=#FFFF0000"), "the speed in red");
            // Locales keeps one entry, replaced by the latest fix rather than appended.
            run.Until(() => run.Stored("Locales"), a => a.Count == 1 && (string)a[0]["lat"] == "-23.6", "the stored position");
            var url = (string)run.Stored("DBRequests").First(r => ((string)r["URLRequest"]).Contains("localizationsave.asp"))["URLRequest"];
            // The first queued localizationsave.asp URL carries the first fix, -23.5 and -46.6.
            Assert.Contains("&lat=-23.5&lon=-46.6&dt=", url);
        }

        [Fact]
        public void ScaleWeightIsShownAndSent()
        {
            // Port 0 gives a free loopback port, which is passed to the app through FCM_BLUETOOTH.
            var scale = new TcpListener(IPAddress.Loopback, 0);
            scale.Start();
            using var run = AppRun.Start(null, "FCM_BLUETOOTH=127.0.0.1:" + ((IPEndPoint)scale.LocalEndpoint).Port);
            run.SignIn("maria", "abcd");
            // Blocks until the app connects to the scale.
            using var link = scale.AcceptTcpClient();
            // A scale streams its reading, so one that lands while the screen reads the last is shown with the next.
            Task.Run(async () =>
            {
                // The catch ends the loop once the link is closed when the test ends.
                try { while (true) { link.GetStream().Write(Encoding.ASCII.GetBytes("ST,GS,0012.5kg\r\n")); await Task.Delay(500); } }
                catch { }
            });
            // The server receives the raw line without its CR LF, while the screen shows only the
            // weight "0012.5".
            Assert.Equal("ST,GS,0012.5kg", (string)run.WaitForRecord("peso.asp")["peso"]);
            var screen = run.WaitForScreen(s => s.Contains("txt_peso \"0012.5\""), "the weight");
            Assert.Contains("bluetoothConnected [drawable", screen);
            scale.Stop();
        }

        [Fact]
        public void ConnectionIconsFollowTheServerAndTheUserIsLoggedOffAutomatically()
        {
            using var run = AppRun.Start(seed =>
            {
                User(seed, "joao")["intime"] = 1;
                User(seed, "joao")["logoffTime"] = 12;
            });
            run.SignIn();
            // Connected means imgConnRed is hidden and imageView5 is shown, and disconnected is
            // the reverse.
            run.WaitForScreen(s => s.Contains("imgConnRed (invisible)") && !s.Contains("imageView5 (invisible)"), "the connected icon");
            run.StopServer();
            run.WaitForScreen(s => !s.Contains("imgConnRed (invisible)") && s.Contains("imageView5 (invisible)"), "the disconnected icon");
            // The log-off has to follow within the default 40 s wait, after the server went away.
            run.WaitForScreen(s => s.Contains("[screen] SignInAndLogin"), "the automatic log-off");
        }

        [Fact]
        public void IdleScreenCoversEachScreenUntilTouched()
        {
            // Sets timebackground to 5 before the app starts.
            using var run = AppRun.Start(seed => seed["disp"]["timebackground"] = 5);
            run.Register();
            void Idle(string overlay)
            {
                // The " name\n" match requires the overlay to end its line in the dump, so a line
                // reading "name (invisible)" does not count. Up to 60 s are allowed for it to
                // appear.
                run.WaitForScreen(s => s.Contains(" " + overlay + "\n"), overlay, 60);
                run.Send("touch " + overlay);
                run.WaitForScreen(s => !s.Contains(" " + overlay + "\n"), overlay + " hidden");
            }
            // The overlays are checked in turn on the device-id screen, the main screen, the
            // inspection form, the checklist, the main screen again, the reading form and the
            // quiz.
            Idle("dialogdimss");
            run.Login("joao", "1234");
            Idle("relativeLayout3");
            FormTests.FillInspection(run);
            Idle("browserLorting");
            run.Send("click button2asupi");
            Idle("btnScreenImages");
            run.Send("click btnSend");
            run.WaitForScreen(s => s.Contains("[screen] MainActivity"), "the main screen");
            Idle("relativeLayout3");
            run.Send("click Thread2");
            FormTests.FillReading(run);
            run.Send("click button2asupi");
            Idle("ADRelative");
        }
    }
}
