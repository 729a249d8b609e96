/*
 * Calls app classes directly in the test process to pin down four rules: the hour schedule of
 * VerifyTime, speed calibration in FindLocale, how GetFromServer reads an answer, and how queued
 * requests are sent. The HTTP tests start a local ASP.NET Core server on a free port and point
 * HttpClient.DefaultProxy at it, so the app's requests land there. FCM_DATA_DIR selects a fresh
 * temporary folder for Realm data. These values, FCM_GPS and GeneralAppInfo are process-wide, so
 * each test sets what it reads.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FCMNotifications.Controllers;
using FCMNotifications.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Realms;
using Xunit;

namespace FCMNotifications.Tests
{
    /// <summary>The rules the jobs rest on, run in this process on the stand-ins.</summary>
    public class RuleTests
    {
        [Fact]
        public void VerifyTimeAcceptsOnlyAnHourInsideTheSchedule()
        {
            var signIn = new SignInAndLogin();
            // An entry reads flag*start-end, and entries are joined by "@": "0*0-23" accepts any
            // hour and "1*0-23" none. A later "0*h-h" entry accepts the current hour h, so the
            // range includes both ends.
            Assert.True(signIn.VerifyTime("0*0-23"));
            Assert.True(signIn.VerifyTime("1*0-23@0*" + DateTime.Now.Hour + "-" + DateTime.Now.Hour));
            Assert.False(signIn.VerifyTime("1*0-23"));
            // The current hour lies before the start, so it is rejected; at hour 23 the start
            // becomes 24.
            Assert.False(signIn.VerifyTime("0*" + (DateTime.Now.Hour + 1) + "-24"));
        }

        [Fact]
        public void SpeedCalibrationAndItsBounds()
        {
            var data = Directory.CreateTempSubdirectory("fcm-rules-").FullName;
            Environment.SetEnvironmentVariable("FCM_DATA_DIR", data);
            try
            {
                // Sets the user's calibration and a GPS speed in m/s, runs FindLocale and returns
                // the speed parameter it stores.
                string SpeedAt(SignInAndLogin signIn, string calibration, string metresPerSecond)
                {
                    GeneralAppInfo.currentUser = new User { calibragem = calibration };
                    Environment.SetEnvironmentVariable("FCM_GPS", "-23.5,-46.6," + metresPerSecond);
                    signIn.FindLocale();
                    return GeneralAppInfo.speedParameter;
                }
                // 20 m/s is 72 km/h: "-10" gives 62, "*2" gives 144 and "+5" gives 77.
                Assert.Equal("&vel=(gs) 62", SpeedAt(new SignInAndLogin(), "-10", "20"));
                Assert.Equal("&vel=(gs) 144", SpeedAt(new SignInAndLogin(), "*2", "20"));
                var signIn = new SignInAndLogin();
                Assert.Equal("&vel=(gs) 77", SpeedAt(signIn, "+5", "20"));
                // The reused instance still gives 77 for 50 and 0 m/s instead of a new figure.
                Assert.Equal("&vel=(gs) 77", SpeedAt(signIn, "+5", "50"));
                Assert.Equal("&vel=(gs) 77", SpeedAt(signIn, "+5", "0"));
                // A fresh instance at 1 m/s gives 3, so the "+5" is not added at this speed.
                Assert.Equal("&vel=(gs) 3", SpeedAt(new SignInAndLogin(), "+5", "1"));
            }
            finally
            {
                // Clears the GPS and the user so that no other test reads them.
                Environment.SetEnvironmentVariable("FCM_GPS", null);
                GeneralAppInfo.currentUser = null;
            }
        }

        [Fact]
        public async Task GetFromServerReadsTheServersAnswer()
        {
            var builder = WebApplication.CreateBuilder();
            // Port 0 lets the system choose a free port; after StartAsync, server.Urls holds the
            // real address.
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            await using var server = builder.Build();
            server.Map("/app/{page}", (string page) => page switch
            {
                "v.asp" => Results.Text("{\"error\":\"V\"}"),
                "empty.asp" => Results.Text("{\"error\":\"\"}"),
                "denied.asp" => Results.Text("{\"error\":\"Sem permissão\"}"),
                "null.asp" => Results.Text("{\"null\"}"),
                _ => Results.Text("{\"error\":\"falhou\"}", statusCode: 500),
            });
            await server.StartAsync();
            // Every HttpClient left on the default proxy now sends through the test server,
            // whatever host the app names.
            HttpClient.DefaultProxy = new WebProxy(server.Urls.First());
            var rest = new NetworkREST();
            // An error of "V" or empty counts as success, another error text gives null, a body
            // with no error key gives null, and an HTTP 500 comes back as the response itself.
            Assert.True((await rest.GetFromServer("GET", "v.asp", null)).IsSuccessStatusCode);
            Assert.True((await rest.GetFromServer("GET", "empty.asp", null)).IsSuccessStatusCode);
            Assert.Null(await rest.GetFromServer("GET", "denied.asp", null));
            Assert.Null(await rest.GetFromServer("GET", "null.asp", null));
            Assert.Equal(HttpStatusCode.InternalServerError, (await rest.GetFromServer("GET", "broken.asp", null)).StatusCode);
        }

        [Fact]
        public async Task QueuedRequestsLeaveTheQueueOnceSentAndStayFromTheFirstRefusal()
        {
            Environment.SetEnvironmentVariable("FCM_DATA_DIR", Directory.CreateTempSubdirectory("fcm-queue-").FullName);
            var asked = new ConcurrentQueue<string>();
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            await using var server = builder.Build();
            server.Map("/app/{page}", (string page) =>
            {
                asked.Enqueue(page);
                // Only b.asp refuses, with a 503.
                return page == "b.asp" ? Results.Text("{\"error\":\"fora do ar\"}", statusCode: 503) : Results.Text("{\"error\":\"V\"}");
            });
            await server.StartAsync();
            HttpClient.DefaultProxy = new WebProxy(server.Urls.First());

            // Replaces the queue with a, b and c, runs the sender in the background and waits
            // until two new requests arrive (at most 100 × 100 ms), then 500 ms more. It returns
            // the first letters of the URLs still queued.
            string Resend(Action send)
            {
                var realm = Realm.GetInstance();
                realm.Write(() =>
                {
                    realm.RemoveAll<DBRequests>();
                    foreach (var page in new[] { "a", "b", "c" }) realm.Add(new DBRequests { URLRequest = page + ".asp?x=1" });
                });
                int before = asked.Count;
                Task.Run(send);
                for (int i = 0; i < 100 && asked.Count < before + 2; i++) Thread.Sleep(100);
                Thread.Sleep(500);
                // A new Realm instance is used to read what the background sender wrote.
                return string.Concat(Realm.GetInstance().All<DBRequests>().Select(r => r.URLRequest[0]));
            }
            var setup = new MessageSetup(5, new SignInAndLogin());
            // The timer is stopped so that only the explicit call sends.
            setup.timer.Stop();
            // "bc": a was sent and removed, b was refused and stays, and c stays unsent because
            // sending stops at the refusal.
            Assert.Equal("bc", Resend(setup.SendRequests));
            var signIn = new SignInAndLogin();
            // Repeated calls on SignInAndLogin also leave "bc".
            Assert.Equal("bc", Resend(() => { for (int i = 0; i <= 300; i++) signIn.SendRequests(); }));
            Assert.DoesNotContain("c.asp", asked);
        }
    }
}
