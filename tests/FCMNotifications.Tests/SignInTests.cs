using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace FCMNotifications.Tests
{
    public class SignInTests
    {
        [Fact]
        public void DeviceRegistrationStoresTheIdAndTheDeleteButtonOffersTheServersList()
        {
            using var run = AppRun.Start();
            run.Register("TABLET09");
            Assert.Matches(new Regex(@"^TABLET09&nsr=\d{5,6}&build=9$"), (string)run.Stored("DeviceID").Single()["idDev"]);
            Assert.Contains("txtCounterGPS \"TABLET09\"", run.WaitForScreen(s => s.Contains("SignInAndLogin"), "sign-in"));

            run.Send("click delDevBtn");
            var screen = run.WaitForScreen(s => s.Contains("TextView \"TABLET02\""), "the server's device list");
            Assert.Contains("TextView \"TABLET01\"", screen);
        }

        [Fact]
        public void SignInSyncStoresTheDaysDataInRealm()
        {
            using var run = AppRun.Start();
            run.Register();
            run.Until(() => run.Stored("NotifyDB"), a => a.Count > 0, "the notifications");
            foreach (var model in new[] { "EventsSaves", "QuizSave", "CheckListingSave", "SaveLabelsEvents", "DropDownsOptions", "SaveLabelsQuiz" })
                Assert.Contains("\"prj\":\"P1\"", (string)run.Stored(model).Single()["JSONSave"]);
            Assert.Contains("123456", (string)run.Stored("HTMLSaves").Single()["html"]);
            Assert.Contains("Bom dia", (string)run.Stored("AllMsgsSave").Single()["JSONSame"]);
            Assert.Contains("Troca de turno", (string)run.Stored("NotifyDB").Single()["allMsg"]);
            Assert.Equal(10, (int)run.Stored("TimeForGeolocalizationSends").Single()["timeDB"]);
            Assert.Contains("[bitmap 70 bytes]", run.Screen());
        }
    }
}
