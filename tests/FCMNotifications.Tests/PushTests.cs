/*
 * Sends push messages into a registered run and checks the logged notification lines and the
 * intents that follow. Messages of type url, bgimage, plain title/body and acao are covered, along
 * with token refresh and the foreground service. Notification lines are numbered in order of
 * arrival, and "open N" acts on the N-th one.
 */
using System.Linq;
using Xunit;

namespace FCMNotifications.Tests
{
    public class PushTests
    {
        /// <summary>
        /// Setting for the package launched by an #OPEN# message and by the foreground service.
        /// </summary>
        const string Companion = "FCM_PACKAGES=com.wellelin.appsystems";

        [Fact]
        public void UrlNotificationOpensTheUrlAndAPlainOneShowsItsText()
        {
            using var run = AppRun.Start();
            run.Register();
            // The url fields are star-separated as text*title*URL, logged as "title - text".
            run.Send("push url=\"Nova escala publicada*Escala*http://portal.example/app/escala.asp\"");
            run.WaitForLine("[notification] 1 (#100): Escala - Nova escala publicada");
            run.Send("push url=\"Escala corrigida*Escala*http://portal.example/app/escala2.asp\"");
            run.WaitForLine("[notification] 2 (#100): Escala - Escala corrigida");
            // Opening the second notification opens its own URL, not the first one's.
            run.Send("open 2");
            run.WaitForLine("[activity] callbackNotification");
            run.WaitForLine("[intent] view http://portal.example/app/escala2.asp");
            // Opening a notification runs the callback and the view intent but leaves the screen
            // on sign-in.
            Assert.Contains("[screen] SignInAndLogin", run.Screen());
            run.Send("push title=Aviso body=\"Troca de turno\"");
            run.WaitForLine("[notification] 3 (#100): Aviso - Troca de turno");
        }

        [Fact]
        public void PictureAndOpenMessagesAreTheirOwnKinds()
        {
            using var run = AppRun.Start(null, Companion);
            run.Register();
            // Unlike url, bgimage starts with the title and then the text; the fifth field is the
            // URL opened on tap.
            run.Send("push bgimage=\"Inventário*Contagem hoje*http://img.example/app/logo.png*http://img.example/app/logo.png*http://portal.example/app/inventario\"");
            run.WaitForLine("[notification] 1 (#100): Inventário - Contagem hoje");
            run.Send("push acao=#OPEN#");
            run.WaitForLine("[intent] launch com.wellelin.appsystems");
            // A second picture message still posts, opens its fifth field, and logs no crash.
            run.Send("push bgimage=\"Falha*Sem imagem*http://img.example/app/nada.png*http://img.example/app/nada.png*http://portal.example/app/falha\"");
            run.WaitForLine("[notification] 2 (#100): Falha - Sem imagem");
            run.Send("open 2");
            run.WaitForLine("[intent] view http://portal.example/app/falha");
            Assert.DoesNotContain(run.Lines, l => l.StartsWith("[crash]"));
        }

        [Fact]
        public void RefreshedTokenIsStoredAndSentWithTheDevice()
        {
            using var run = AppRun.Start();
            run.WaitForScreen(s => s.Contains("DeviceIdSettings"), "the device-id screen");
            run.Send("token tok-123");
            // The refreshed token is stored as a single TokenFirebase record before any
            // registration.
            run.Until(() => run.Stored("TokenFirebase"), a => a.Count == 1 && (string)a[0]["TokenFirebases"] == "tok-123", "the stored token");
            run.Register();
            // Registering sends the stored token with the device id to intimemsg.asp and then
            // empties TokenFirebase.
            var sent = run.WaitForRecord("intimemsg.asp");
            Assert.Equal(("tok-123", "TABLET01"), ((string)sent["token"], (string)sent["disp"]));
            run.Until(() => run.Stored("TokenFirebase").Count, n => n == 0, "the token cleared once sent");
        }

        [Fact]
        public void CompanionServiceBringsTheCompanionBackWhileTheAppIsInTheBackground()
        {
            using var run = AppRun.Start(null, Companion);
            run.Register();
            run.WaitForLine("[notification] foreground (#10000): Foreground - service started");
            // Right after start the service is running, but with the app in front nothing is
            // launched.
            Assert.DoesNotContain(run.Lines, l => l.Contains("[intent] launch"));
            run.Send("home");
            // Once the app is in the background, the service launches the companion package; the
            // second argument extends the wait.
            run.WaitForLine("[intent] launch com.wellelin.appsystems", 30);
            run.WaitForLine("[notification] foreground (#10000): Foreground - 12", 30);
            // The counter reaches 12, and "Foreground - 1" appears once, so each count is logged a
            // single time.
            Assert.Single(run.Lines, l => l.EndsWith("Foreground - 1"));
        }
    }
}
