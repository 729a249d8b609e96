using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using FCMNotifications.Controllers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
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
            Assert.True(signIn.VerifyTime("0*0-23"));
            Assert.True(signIn.VerifyTime("1*0-23@0*" + DateTime.Now.Hour + "-" + DateTime.Now.Hour));
            Assert.False(signIn.VerifyTime("1*0-23"));
            Assert.False(signIn.VerifyTime("0*" + (DateTime.Now.Hour + 1) + "-24"));
        }

        [Fact]
        public void SpeedCalibrationAndItsBounds()
        {
            var data = Directory.CreateTempSubdirectory("fcm-rules-").FullName;
            Environment.SetEnvironmentVariable("FCM_DATA_DIR", data);
            try
            {
                string SpeedAt(SignInAndLogin signIn, string calibration, string metresPerSecond)
                {
                    GeneralAppInfo.currentUser = new User { calibragem = calibration };
                    Environment.SetEnvironmentVariable("FCM_GPS", "-23.5,-46.6," + metresPerSecond);
                    signIn.FindLocale();
                    return GeneralAppInfo.some;
                }
                Assert.Equal("&vel=(gs) 62", SpeedAt(new SignInAndLogin(), "-10", "20"));
                Assert.Equal("&vel=(gs) 144", SpeedAt(new SignInAndLogin(), "*2", "20"));
                var signIn = new SignInAndLogin();
                Assert.Equal("&vel=(gs) 77", SpeedAt(signIn, "+5", "20"));
                Assert.Equal("&vel=(gs) 77", SpeedAt(signIn, "+5", "50"));
                Assert.Equal("&vel=(gs) 77", SpeedAt(signIn, "+5", "0"));
                Assert.Equal("&vel=(gs) 3", SpeedAt(new SignInAndLogin(), "+5", "1"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("FCM_GPS", null);
                GeneralAppInfo.currentUser = null;
            }
        }

        [Fact]
        public async Task GetFromServerReadsTheServersAnswer()
        {
            var builder = WebApplication.CreateBuilder();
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
            HttpClient.DefaultProxy = new WebProxy(server.Urls.First());
            var rest = new NetworkREST();
            Assert.True((await rest.GetFromServer("GET", "v.asp", null)).IsSuccessStatusCode);
            Assert.True((await rest.GetFromServer("GET", "empty.asp", null)).IsSuccessStatusCode);
            Assert.Null(await rest.GetFromServer("GET", "denied.asp", null));
            Assert.Null(await rest.GetFromServer("GET", "null.asp", null));
            Assert.Equal(HttpStatusCode.InternalServerError, (await rest.GetFromServer("GET", "broken.asp", null)).StatusCode);
        }
    }
}
