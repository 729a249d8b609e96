/*
 * Drives the app end to end through an AppRun: each test starts a run with optional seed edits and
 * setting strings, signs in, steers it with text commands ("click", "type", "select"), and checks
 * three things. These are the rendered screen text, the lines the run logs, and the records the
 * test server got per page. Waits poll until their condition holds, and the using declaration
 * disposes the run when the test ends.
 */
using System.Linq;
using Xunit;

namespace FCMNotifications.Tests
{
    public class MainTests
    {
        [Fact]
        public void MainScreenShowsTheUsersProjectEventsMessagesAndReportsTheLogin()
        {
            // The lambda edits the server's seed before start; the third FCM_GPS value is a speed
            // in metres per second (see RuleTests.SpeedAt).
            using var run = AppRun.Start(seed =>
            {
                // Short timer values keep the periodic jobs, and the reload this test waits for
                // later, inside the wait time.
                seed["localization"]["second"] = 1;
                seed["localization"]["timeReaload"] = 3;
            }, "FCM_GPS=-23.5,-46.6,20");
            var screen = run.SignIn();
            // Screen lines read as element name, "(invisible)" if hidden, the quoted text, then
            // attributes such as color and background.
            Assert.Contains("top \"João Silva  - P1\"", screen);
            Assert.Contains("textViewDeviceID \"ID DISPOSITIVO: TABLET01&nsr=", screen);
            Assert.Contains("Thread1 \"Inspeção\" color=#FFFFFFFF background=#FF1E88E5", screen);
            Assert.Contains("Thread3 \"Registro\"", screen);
            // Thread4 is hidden with empty text while Thread3 shows, and dropping one event later
            // hides Thread3, so the seed has three events, one per ThreadN button.
            Assert.Contains("Thread4 (invisible) \"\"", screen);
            Assert.Contains("textView_info_messages \"Bom dia! Reunião de segurança às 9h.\"", screen);
            // A login.asp record with login "1" reports a sign-in; LogOut checks the same page
            // with "0".
            var login = run.WaitForRecord("login.asp", r => (string)r["login"] == "1");
            Assert.Equal(("101", "TABLET01"), ((string)login["iduser"], (string)login["disp"]));

            // The first click opens the message dialog, the second closes it.
            run.Send("click button_pass");
            Assert.Contains("Lembre de registrar", run.Screen());
            run.Send("click button_pass");
            Assert.DoesNotContain("dialog_info_messages", run.Screen());

            run.Send("click btnSettings");
            run.WaitForLine("[intent] view http://portal.example/app/painel.asp?disp=$TABLET01&nsr=");
            // 20 m/s × 3.6 gives 72 km/h, drawn in red; Stored is read inside the predicate, so
            // the pending count is checked against the queue as it is on each poll.
            run.WaitForScreen(s => s.Contains("some \"72\" color=#FFFF0000") && s.Contains("saveCountTxt \"" + run.Stored("DBRequests").Count + "\""), "the speed in red and the pending count");

            // The reload brings one event less: its button goes.
            run.StopServer();
            // RemoveAt(2) drops the third event, so the reloaded list has two and Thread3 hides.
            run.StartServer(seed => seed["eventos"].AsArray().RemoveAt(2));
            run.WaitForScreen(s => s.Contains("Thread3 (invisible)"), "the reloaded events");
        }

        [Fact]
        public void LogOutReportsItAndReturnsToSignIn()
        {
            using var run = AppRun.Start();
            run.SignIn();
            run.Send("click helpOn");
            // The helpOn button logs out: a login.asp record with login "0" carries the user id.
            Assert.Equal("101", (string)run.WaitForRecord("login.asp", r => (string)r["login"] == "0")["iduser"]);
            run.WaitForScreen(s => s.Contains("[screen] SignInAndLogin"), "sign-in");
        }

        [Fact]
        public void ChangePasswordChecksTheFieldsAndSendsTheNewPassword()
        {
            using var run = AppRun.Start();
            run.SignIn();
            run.Send("click exit3");
            run.WaitForScreen(s => s.Contains("ResetPasswordActivity"), "the change-password screen");
            // "abc" has three characters, one under the minimum of four, so nothing is sent yet.
            run.Send("type NewPassword abc");
            run.Send("click buttonResetPassword");
            run.WaitForLine("A senha precisa ter ao menos 4 caracteres");
            run.Send("type NewPassword nova1");
            run.Send("type ConfirmNewPassword nova2");
            run.Send("click buttonResetPassword");
            run.WaitForLine("não correspondem");
            run.Send("type ConfirmNewPassword nova1");
            run.Send("click buttonResetPassword");
            // Both calls fetch a pass.asp record: iduser is the user and ns the new password.
            Assert.Equal(("joao", "nova1"), ((string)run.WaitForRecord("pass.asp")["iduser"], (string)run.WaitForRecord("pass.asp")["ns"]));
            run.WaitForLine("Senha alterada com sucesso");
            run.WaitForScreen(s => s.Contains("[screen] SignInAndLogin"), "sign-in");
            // Signing in with the new password only works once the synced users JSON holds it, so
            // wait for that before logging in.
            run.Until(() => (string)run.Stored("AllUsersSTRING").Single()["AllJSON"], j => j.Contains("\"pass\":\"nova1\""), "the new password synced");
            run.Login("joao", "nova1");
            run.WaitForScreen(s => s.Contains("[screen] MainActivity"), "the main screen");

            run.Send("click exit3");
            run.WaitForScreen(s => s.Contains("ResetPasswordActivity"), "the change-password screen");
            // The exit button of the change-password screen also reports a logout and goes back to
            // sign-in.
            run.Send("click buttonExitPass");
            Assert.Equal("joao", (string)run.WaitForRecord("login.asp", r => (string)r["login"] == "0")["iduser"]);
            run.WaitForScreen(s => s.Contains("[screen] SignInAndLogin"), "sign-in");
        }
    }
}
