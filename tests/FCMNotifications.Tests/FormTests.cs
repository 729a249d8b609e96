using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace FCMNotifications.Tests
{
    public class FormTests
    {
        /// <summary>
        /// Opens the Thread1 form and fills every field. The typed date 2026-12-01 and time 7:30
        /// are later sent as "1/12/2026 - 7:30", and the two listSobreposto picks confirmed by
        /// btnSobList as "Luvas,Botas".
        /// </summary>
        internal static void FillInspection(AppRun run)
        {
            run.Send("click Thread1");
            run.WaitForScreen(s => s.Contains("[screen] EventForm"), "the form");
            run.Send("type DatePicker 2026-12-01");
            run.Send("type timePicker 7:30");
            run.Send("type edtText10 OK");
            run.Send("select spnrTipos2 1");
            run.Send("type edtText11 250");
            run.Send("touch spnrTipos10");
            run.Send("select listSobreposto 1");
            run.Send("select listSobreposto 3");
            run.Send("click btnSobList");
            run.Send("select spnrTipos12 1");
            run.Send("select spnrTipos13 1");
            run.Send("select spnrTipos3 1");
        }

        /// <summary>
        /// Does not open a form, so the caller must already be on the reading form. The defaults
        /// pass every rule that ValueRulesAndRequiredFieldsStopTheForm trips: odometer 1600 is not
        /// below 1500, level 50 does not pass 80, and quantity 18 is within 10 to 20.
        /// </summary>
        internal static void FillReading(AppRun run, string odometer = "1600", string level = "50", string quantity = "18")
        {
            run.Send("type edtText10 ABC-1");
            run.Send("type edtText12 " + odometer);
            run.Send("type edtText1 " + level);
            run.Send("type edtText3 " + quantity);
        }

        [Fact]
        public void EventFormSendsItsFieldsThenOpensTheChecklist()
        {
            using var run = AppRun.Start();
            run.SignIn();
            run.Send("click Thread3");
            run.WaitForScreen(s => s.Contains("txvLab2 \"Observação\""), "the form's label");
            run.Send("click button1");
            // Sending the Thread3 form empty is refused with a dialog, and the dialog must be
            // answered before typing again.
            run.WaitForLine("[dialog] Ops !: Preencha todos os campos antes de enviar !");
            run.Send("dialog OK");
            run.Send("type edtText10 tudo certo");
            run.Send("click button1");
            var sent = run.WaitForRecord("insert.asp");
            // Thread3 sends event 3 with the typed text in c2 and an empty c3.
            Assert.Equal(("3", "tudo certo", ""), ((string)sent["evento"], (string)sent["c2"], (string)sent["c3"]));
            Assert.Contains("TextView \"Registro  Feito em:", run.WaitForScreen(s => s.Contains("[screen] MainActivity"), "the main screen"));

            FillInspection(run);
            var screen = run.Screen();
            Assert.Contains("spnrTipos2 selected=\"Elétrico\" of [Tipo | Elétrico | Hidráulico]", screen);
            Assert.Contains("spnrTipos3 selected=\"Prensa 1\" of [Máquina | Prensa 1]", screen);
            run.Send("click button2asupi");
            // The filter skips the earlier event-3 record, since both go to insert.asp.
            sent = run.WaitForRecord("insert.asp", r => (string)r["evento"] == "1");
            Assert.Equal("1/12/2026 - 7:30|OK|Elétrico|250|Luvas,Botas|Norte|Galpão A|Prensa 1",
                string.Join("|", new[] { "dt", "c2", "c3", "c4", "c6", "c8", "c9", "c13" }.Select(k => (string)sent[k])));
            run.WaitForScreen(s => s.Contains("[screen] CheckListActivityActivity"), "the checklist");
        }

        [Fact]
        public void ValueRulesAndRequiredFieldsStopTheForm()
        {
            // Keeps only the first 17 '*'-separated labels of eventos[2]. This is the count that
            // the Thread3 dialog reports later as "Nao foi encontrado 20 parametros : 17".
            using var run = AppRun.Start(seed => seed["eventos"][2]["labels"] = string.Join("*", ((string)seed["eventos"][2]["labels"]).Split('*').Take(17)));
            run.SignIn();
            FillInspection(run);
            run.Send("type edtText10 XYZ");
            run.Send("click button1");
            // "XYZ" is not one of the values OK, NOK and NA.
            run.WaitForLine("[dialog] AVISO !: Use um destes valores: OK#NOK#NA#[Use um destes valores: ");
            run.Send("dialog OK");
            run.Send("type edtText10 NA");
            // 250, from FillInspection, was accepted, while 150 brings the temperature dialog.
            run.Send("type edtText11 150");
            run.Send("click button1");
            run.WaitForLine("[dialog] AVISO 2!: Temperatura fora das faixas");
            run.Send("dialog OK");
            // Leaves the inspection form without sending, so no insert.asp is recorded for it.
            run.Send("back");

            run.Send("click Thread2");
            run.WaitForScreen(s => s.Contains("[screen] EventForm") && s.Contains("edtText12"), "the reading form");
            // Each row breaks one rule, and the dialog names the limit. Every pass refills all
            // four fields.
            foreach (var (odometer, level, quantity, message) in new[] {
                ("1400", "50", "18", "[dialog] AVISO !: O hodômetro não pode ser menor que 1500"),
                ("1600", "90", "18", "[dialog] AVISO !: O nível não pode passar de 80"),
                ("1600", "50", "12", "[dialog] AVISO 2!: Quantidade fora da faixa"),
                ("1600", "50", "25", "[dialog] AVISO 1!: Quantidade fora da faixa   10  20") })
            {
                FillReading(run, odometer, level, quantity);
                run.Send("click button1");
                run.WaitForLine(message);
                run.Send("dialog OK");
            }
            // None of the refused attempts reached the server.
            Assert.Empty(run.Server.RecordsOf("insert.asp"));
            FillReading(run);
            run.Send("click button1");
            // c5 carries the odometer.
            Assert.Equal("1600", (string)run.WaitForRecord("insert.asp")["c5"]);
            // One event is stored, and its saved text holds the typed odometer 1600 and level 50.
            var events = (string)run.Stored("EventsSaves").Single()["JSONSave"];
            Assert.Contains("§1000»1600[", events);
            Assert.Contains("§0«50[", events);

            // An event with fewer than 20 labels is still shown and sent.
            run.WaitForScreen(s => s.Contains("[screen] MainActivity"), "the main screen");
            run.Send("click Thread3");
            // The dialog reports 17 labels, yet the form opens and can still be sent.
            run.WaitForLine("[dialog] Nao foi encontrado 20 parametros : 17");
            run.Send("dialog OK");
            run.Send("type edtText10 sem rotulos");
            run.Send("click button1");
            Assert.Equal("sem rotulos", (string)run.WaitForRecord("insert.asp", r => (string)r["evento"] == "3")["c2"]);
        }

        [Fact]
        public void BarcodeFieldScansAndOpensTheManualWithThatCode()
        {
            using var run = AppRun.Start();
            run.SignIn();
            run.Send("click Thread2");
            run.WaitForScreen(s => s.Contains("[screen] EventForm"), "the form");
            int Scans() => run.Lines.Count(l => l.StartsWith("[camera]"));
            run.Send("longclick edtText10");
            run.WaitForLine("[camera] scanning");
            run.Send("scan 42");
            // The short code only fills the field.
            run.WaitForScreen(s => s.Contains("edtText10 \"42\""), "the short code");
            run.Send("longclick edtText10");
            run.Until(Scans, n => n == 2, "the second scan");
            run.Send("scan 123456789");
            // Scanning 123456789 opens the manual page for Prensa 1; after Back, the form keeps
            // the code.
            var screen = run.WaitForScreen(s => s.Contains("[screen] OpenHTML"), "the manual");
            Assert.Contains("webView1 html=\"<html><body><h1>Prensa 1</h1>", screen);
            run.Send("back");
            Assert.Contains("edtText10 \"123456789\"", run.WaitForScreen(s => s.Contains("[screen] EventForm"), "the form"));

            // Back during a scan ends it without starting another.
            run.Send("dialog OK");
            run.Send("longclick edtText10");
            // Waiting for the third scan line makes sure the scan is under way before Back is
            // sent.
            run.Until(Scans, n => n == 3, "the third scan");
            run.Send("back");
            run.WaitForScreen(s => s.Contains("[screen] MainActivity"), "the main screen");
            // The count stays at 3, so leaving during the scan started no new one.
            Assert.Equal(3, Scans());
            Assert.DoesNotContain(run.Lines, l => l.StartsWith("[crash]"));
        }

        [Fact]
        public void PickedPhotoIsUploadedWithTheForm()
        {
            using var run = AppRun.Start();
            var photo = Path.Combine(run.DataDir, "foto.jpg");
            // The two files differ in size (3000 and 2000 bytes), so the server's decoded "bytes"
            // tells the uploads apart.
            File.WriteAllBytes(photo, Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray());
            var photo2 = Path.Combine(run.DataDir, "foto2.jpg");
            File.WriteAllBytes(photo2, new byte[2000]);
            run.SignIn();
            run.Send("click Thread2");
            run.WaitForScreen(s => s.Contains("[screen] EventForm"), "the form");
            run.Send("click imageView6");
            run.WaitForLine("[activity] chooser: Select Picture");
            run.Send("pick " + photo);
            // The picked file is shown as a bitmap of its own size.
            Assert.Contains("imageView6 [bitmap 3000 bytes]", run.Screen());
            run.Send("click imageView7");
            run.Send("pick " + photo2);
            FillReading(run);
            run.Send("click button1");
            var sent = run.WaitForRecord("insert.asp");
            var images = run.Until(() => run.Server.RecordsOf("saveimg.asp"), r => r.Count == 2, "both pictures");
            // The key sent in c11 belongs to the imageView6 photo, and the one in c15 belongs to
            // the imageView7 photo.
            Assert.Equal((string)sent["c11"], (string)images.Single(i => (int)i["bytes"] == 3000)["chave"]);
            Assert.Equal((string)sent["c15"], (string)images.Single(i => (int)i["bytes"] == 2000)["chave"]);
            Assert.DoesNotContain(run.Lines, l => l.StartsWith("[dialog] Erro !"));
        }

        [Fact]
        public void ChecklistSendsEachQuestionsAnswer()
        {
            using var run = AppRun.Start();
            run.SignIn();
            FillInspection(run);
            run.Send("click button2asupi");
            var screen = run.WaitForScreen(s => s.Contains("[screen] CheckListActivityActivity"), "the checklist");
            Assert.Contains("txtQuestion \"Saídas de emergência livres\"", screen);
            // The checklist shows 9 label buttons.
            Assert.Equal(9, screen.Split('\n').Count(l => l.Contains("Button btnLabel")));
            run.Send("click btnLabel#1");
            run.Send("click btnLabel#2");
            run.Send("click btnLabel#5");
            // After the clicks, one button reads "Não conforme" on a yellow background.
            Assert.Contains("btnLabel \"Não conforme\" background=#FFFFFF00", run.Screen());
            run.Send("type txtBox piso molhado");
            run.Send("click btnSend");
            var sent = run.WaitForRecord("insert.asp", r => r["quiz1_op"] != null);
            // The typed note is sent after the question ids in quiz1_id, and quiz1_op holds one
            // entry per answered question.
            Assert.Equal(("11*12*13* piso molhado", "2*2*0*"), ((string)sent["quiz1_id"], (string)sent["quiz1_op"]));
        }

        [Fact]
        public void QuizAsksEachQuestionAndSendsTheChoices()
        {
            using var run = AppRun.Start();
            run.SignIn();
            run.Send("click Thread2");
            run.WaitForScreen(s => s.Contains("[screen] EventForm"), "the form");
            FillReading(run);
            run.Send("click button2asupi");
            var screen = run.WaitForScreen(s => s.Contains("[screen] QuizActivity"), "the quiz");
            Assert.Contains("Question html=\"<p>Qual EPI é obrigatório na área de prensas?</p>\"", screen);
            Assert.Contains("btnChoiceTwo \"Protetor auricular\"", screen);
            run.Send("click btnNext");
            // Next with no choice is refused with a dialog.
            run.WaitForLine("[dialog] Ops !: Escolha uma das alternativas");
            run.Send("dialog OK");
            run.Send("click btnChoiceTwo");
            run.Send("click btnNext");
            Assert.Contains("Em caso de vazamento", run.Screen());
            run.Send("click btnChoiceOne");
            run.Send("click btnNext");
            var sent = run.WaitForRecord("insert.asp", r => r["quiz2_op"] != null);
            // The second choice on the first question and the first choice on the second give
            // "2*1*", matching ids "21*22*".
            Assert.Equal(("21*22*", "2*1*"), ((string)sent["quiz2_id"], (string)sent["quiz2_op"]));

            // A project with no quiz left asks for a choice instead of failing.
            run.WaitForScreen(s => s.Contains("[screen] MainActivity"), "the main screen");
            run.StopServer();
            // The new server serves an empty quiz2 list on the same port.
            run.StartServer(seed => seed["quiz2"] = new JsonArray());
            run.Send("click helpOn");
            // Waits until the synced quiz text no longer holds what the first seed had, and then
            // signs in again.
            run.Until(() => (string)run.Stored("QuizSave").Single()["JSONSave"], j => !j.Contains("P1"), "the synced quizzes");
            run.Login("joao", "1234");
            run.Send("click Thread2");
            run.WaitForScreen(s => s.Contains("[screen] EventForm"), "the form");
            FillReading(run);
            run.Send("click button2asupi");
            run.WaitForScreen(s => s.Contains("[screen] QuizActivity"), "the quiz");
            run.Send("click btnNext");
            // A second "Escolha uma das alternativas" line in this run shows that the empty quiz
            // asked for a choice.
            run.Until(() => run.Lines.Count(l => l.Contains("Escolha uma das alternativas")), n => n == 2, "the request for a choice");
            Assert.DoesNotContain(run.Lines, l => l.StartsWith("[crash]"));
        }
    }
}
