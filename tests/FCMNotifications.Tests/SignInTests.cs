/*
 * Covers device registration, the sync done at sign-in, login against the synced users, the
 * password reset request and the queue screen of one device id. Each test starts its own AppRun,
 * some with seed edits or settings. Some stop and restart the test server to see what happens
 * while it is unreachable. Stored(model) returns the Realm records of a model, and Single asserts
 * there is exactly one.
 */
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
            // The stored id is the typed id, then "&nsr=" with five or six digits, then
            // "&build=9".
            Assert.Matches(new Regex(@"^TABLET09&nsr=\d{5,6}&build=9$"), (string)run.Stored("DeviceID").Single()["idDev"]);
            Assert.Contains("txtCounterGPS \"TABLET09\"", run.WaitForScreen(s => s.Contains("SignInAndLogin"), "sign-in"));

            run.Send("click delDevBtn");
            // The delete button lists the ids the server knows.
            var screen = run.WaitForScreen(s => s.Contains("TextView \"TABLET02\""), "the server's device list");
            Assert.Contains("TextView \"TABLET01\"", screen);
            // Index 1 picks TABLET02, the second entry; the DeviceID record is replaced, not added
            // to.
            run.Send("select myListView 1");
            run.WaitForScreen(s => s.Contains("txtCounterGPS \"TABLET02\""), "sign-in with the picked id");
            Assert.StartsWith("TABLET02&nsr=", (string)run.Stored("DeviceID").Single()["idDev"]);

            // Without the server's list the id can still be typed.
            run.StopServer();
            // With the server down the list is not shown and an empty box takes the id.
            run.Send("click delDevBtn");
            run.WaitForScreen(s => s.Contains("EditText deviceIdChangeably \"\""), "the id box");
            run.Send("type deviceIdChangeably TABLET03");
            run.Send("click ayButton");
            run.WaitForScreen(s => s.Contains("txtCounterGPS \"TABLET03\""), "sign-in with the typed id");

            // A second run with automatic date and time off shows a warning and stays on the
            // device-id screen without crashing.
            using var noAutoTime = AppRun.Start(null, "FCM_AUTOTIME=0");
            noAutoTime.WaitForLine("[dialog]  AVISO !: Ops, data e hora automáticas não estão ativas");
            noAutoTime.WaitForScreen(s => s.Contains("[screen] DeviceIdSettings"), "the device-id screen");
            Assert.DoesNotContain(noAutoTime.Lines, l => l.StartsWith("[crash]"));
        }

        [Fact]
        public void SignInSyncStoresTheDaysDataInRealm()
        {
            using var run = AppRun.Start();
            run.Register();
            // The other models are checked without waiting, so the sync is expected to store them
            // by the time notifications exist.
            run.Until(() => run.Stored("NotifyDB"), a => a.Count > 0, "the notifications");
            // Each of these models holds one JSONSave for project P1.
            foreach (var model in new[] { "EventsSaves", "QuizSave", "CheckListingSave", "SaveLabelsEvents", "DropDownsOptions", "SaveLabelsQuiz" })
                Assert.Contains("\"prj\":\"P1\"", (string)run.Stored(model).Single()["JSONSave"]);
            Assert.Contains("123456", (string)run.Stored("HTMLSaves").Single()["html"]);
            Assert.Contains("Bom dia", (string)run.Stored("AllMsgsSave").Single()["JSONSame"]);
            Assert.Contains("Troca de turno", (string)run.Stored("NotifyDB").Single()["allMsg"]);
            // The synced geolocation interval is stored as the number 10.
            Assert.Equal(10, (int)run.Stored("TimeForGeolocalizationSends").Single()["timeDB"]);
            Assert.Contains("[bitmap 70 bytes]", run.Screen());
        }
    
        [Fact]
        public void LoginChecksTheSyncedUsersAndSendsAFlaggedUserToChangeThePassword()
        {
            using var run = AppRun.Start();
            // The server is stopped before registering, so no users are synced and the first login
            // finds no data.
            run.StopServer();
            run.WaitForScreen(s => s.Contains("DeviceIdSettings"), "the device-id screen");
            run.Send("type deviceIdChangeably TABLET01");
            run.Send("click ayButton");
            run.WaitForScreen(s => s.Contains("SignInAndLogin"), "sign-in");
            run.Login("joao", "1234");
            run.WaitForLine("[dialog] Conecte-se !: Não há dados no dispositivo");

            run.StartServer();
            run.Send("dialog OK");
            // After the restart, the reload timer syncs the users; login then checks them, so a
            // wrong password is refused.
            run.Until(() => run.Stored("AllUsersSTRING"), a => a.Count > 0, "the users synced by the reload timer");
            run.Login("joao", "errada");
            run.WaitForLine("[dialog] Erro : Senha ou id de usuário incorretos");
            run.Send("dialog OK");
            run.Login("carlos", "9999");
            // The seed flags this user, so logging in goes to the change-password screen instead
            // of the main one.
            Assert.Contains("NewPassword", run.WaitForScreen(s => s.Contains("ResetPasswordActivity"), "the change-password screen"));

            run.Send("type NewPassword senha1");
            run.Send("type ConfirmNewPassword senha1");
            run.Send("click buttonResetPassword");
            // The filter picks this user's pass.asp record, and ns carries the new password.
            Assert.Equal("senha1", (string)run.WaitForRecord("pass.asp", r => (string)r["iduser"] == "carlos")["ns"]);
            run.WaitForScreen(s => s.Contains("[screen] SignInAndLogin"), "sign-in");
            Assert.DoesNotContain(run.Lines, l => l.Contains("ERRO NA CONEXÃO"));
            // Wait until the synced users hold the new password before logging in with it.
            run.Until(() => (string)run.Stored("AllUsersSTRING").Single()["AllJSON"], j => j.Contains("\"pass\":\"senha1\""), "the new password synced");
            run.Login("carlos", "senha1");
            run.WaitForScreen(s => s.Contains("[screen] MainActivity"), "the main screen");
        }

        [Fact]
        public void PasswordResetRequestMarksTheUserOnTheServer()
        {
            // The user key has a plus sign, and iduser must reach reset.asp with it unchanged.
            using var run = AppRun.Start(seed => seed["users"][0]["chave"] = "joao+campo");
            run.Register();
            run.Send("type User joao+campo");
            run.Send("click btnMore");
            run.WaitForLine("[dialog] Deseja resetar sua senha ? [Sim] [Não]");
            run.Send("dialog Sim");
            Assert.Equal("joao+campo", (string)run.WaitForRecord("reset.asp")["iduser"]);
            run.WaitForLine("[dialog] Sucesso !: Pedido de nova senha registrado para João Silva");
            // The refresh after the reset sets resetpass and exibebtn to "Verdadeiro" for the
            // user.
            run.Until(() => (string)run.Stored("AllUsersSTRING").Single()["AllJSON"], j => j.Contains("\"resetpass\":\"Verdadeiro\",\"exibebtn\":\"Verdadeiro\""), "the refreshed users");
        }

        [Fact]
        public void ServiceButtonOfTheSpecialDeviceShowsTheCounterAndTheQueue()
        {
            // No speed in FCM_GPS, and second=1 shows up as INTERVAL: 1 in the service dialog.
            using var run = AppRun.Start(seed => seed["localization"]["second"] = 1, "FCM_GPS=-23.5,-46.6");
            run.Register("HJhds2031a");
            // Clicking "um" needs a queued position first, because the queue screen lists the
            // queued requests.
            run.Until(() => run.Stored("DBRequests"), a => a.Count > 0, "a queued position");
            run.Send("click um");
            run.WaitForLine("[dialog]  AVISO !:  INTERVAL: 1 CONTADOR: ");
            var screen = run.WaitForScreen(s => s.Contains("ActivityURLView"), "the queue screen");
            // The queue lists the localizationsave request with this device id.
            Assert.Contains("localizationsave.asp?pwd=YOUR_PASSWORD&disp=HJhds2031a", screen);
        }
    }
}
