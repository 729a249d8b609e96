using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FCMNotifications.Tests
{
    /// <summary>
    /// One phone: the start program (example/) run as a process with its own data folder, and the
    /// company server stand-in in this process, reached through HTTP_PROXY.
    /// </summary>
    public sealed class AppRun : IDisposable
    {
        /// <summary>
        /// Folder of the test binaries, where seed.json and example.dll are expected.
        /// </summary>
        static readonly string Bin = AppContext.BaseDirectory;
        /// <summary>
        /// Holds the app's stdout and stderr lines, with stderr lines prefixed "[stderr] ". It is
        /// locked because the process's read events arrive on other threads while tests read Lines.
        /// </summary>
        readonly List<string> output = new List<string>();
        /// <summary>
        /// Applied again on every StartServer, so a restarted server keeps this run's seed changes.
        /// </summary>
        readonly Action<JsonObject> seedEdit;
        Process app;
        int port;

        public CompanyServer.Server Server { get; private set; }
        /// <summary>
        /// Fresh temporary folder holding the written seed and the app's data folder "app". Dispose
        /// deletes it.
        /// </summary>
        public string DataDir { get; } = Directory.CreateTempSubdirectory("fcm-").FullName;

        AppRun(Action<JsonObject> seedEdit) { this.seedEdit = seedEdit; }

        /// <summary>
        /// The server starts first because Launch reads the port it chose.
        /// </summary>
        public static AppRun Start(Action<JsonObject> seed = null, params string[] settings)
        {
            var run = new AppRun(seed);
            run.StartServer();
            run.Launch(settings);
            return run;
        }

        /// <summary>Starts the server on the run's port; edit changes the seed once more for this start.</summary>
        public void StartServer(Action<JsonObject> edit = null)
        {
            // The seed is read fresh from Bin each time, so an edit passed to one StartServer call
            // does not carry over to the next, while seedEdit always applies.
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(Bin, "seed.json"))).AsObject();
            seedEdit?.Invoke(seed);
            edit?.Invoke(seed);
            var file = Path.Combine(DataDir, "seed.json");
            File.WriteAllText(file, seed.ToJsonString());
            // StartAsync takes a file path, hence the edited seed is written into DataDir first.
            Server = CompanyServer.Server.StartAsync("http://127.0.0.1:" + port, file).GetAwaiter().GetResult();
            port = new Uri(Server.Address).Port;
        }

        /// <summary>
        /// Only the hosted app stops; Server and its Records stay readable until the next
        /// StartServer replaces them with a new, empty server.
        /// </summary>
        public void StopServer() => Server.App.StopAsync().GetAwaiter().GetResult();

        public void Launch(params string[] settings)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(Bin, "example.dll"))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            // Removed so that a NO_PROXY inherited from the test environment cannot exempt hosts
            // from the HTTP_PROXY set next.
            start.Environment.Remove("NO_PROXY");
            start.Environment.Remove("no_proxy");
            start.Environment["HTTP_PROXY"] = "http://127.0.0.1:" + port;
            start.Environment["FCM_DATA_DIR"] = Path.Combine(DataDir, "app");
            // A setting is split at its first '=': "FCM_GPS=-23.5,-46.6,2" sets FCM_GPS to
            // "-23.5,-46.6,2", and a value that contains '=' keeps it.
            foreach (var setting in settings) start.Environment[setting.Split('=')[0]] = setting.Substring(setting.IndexOf('=') + 1);
            app = Process.Start(start);
            app.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
            app.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add("[stderr] " + e.Data); };
            // Reading starts only here, after both handlers are attached, so no line is missed.
            app.BeginOutputReadLine();
            app.BeginErrorReadLine();
        }

        public void Send(string command) => app.StandardInput.WriteLine(command);

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while new lines keep
        /// arriving.
        /// </summary>
        public List<string> Lines { get { lock (output) return output.ToList(); } }

        /// <summary>
        /// The probe runs before each check, and the deadline is tested only after a failed check.
        /// The timeout message shows the last value seen. With the default of 40 s, that is about
        /// 200 polls.
        /// </summary>
        public T Until<T>(Func<T> probe, Func<T, bool> done, string what, int seconds = 40)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            T value;
            while (!done(value = probe()))
            {
                if (DateTime.UtcNow > until) throw new TimeoutException("waited " + seconds + " s for " + what + "; last seen:\n" + value);
                Thread.Sleep(200);
            }
            return value;
        }

        /// <summary>Waits for an output line holding text, and returns it.</summary>
        public string WaitForLine(string text, int seconds = 40)
            => Until(() => Lines.LastOrDefault(l => l.Contains(text)), l => l != null, "a line with " + text, seconds);

        /// <summary>
        /// Counts the "[screen]" lines before asking, so it skips older dumps and takes the first
        /// new one. A block ends at the first empty line and is returned only when a further line
        /// exists. For example, with a new 8-line dump starting at index 50, it is returned once
        /// more than 58 lines are present, so a dump still being printed is never returned cut
        /// short.
        /// </summary>
        public string Screen()
        {
            int before = Lines.Count(l => l.StartsWith("[screen]"));
            Send("screen");
            return Until(() =>
            {
                var lines = Lines;
                var start = lines.Select((l, i) => (l, i)).Where(p => p.l.StartsWith("[screen]")).Skip(before).Select(p => p.i).DefaultIfEmpty(-1).First();
                if (start < 0) return null;
                var block = lines.Skip(start).TakeWhile(l => l != "").ToList();
                return start + block.Count < lines.Count ? string.Join("\n", block) : null;
            }, s => s != null, "the screen");
        }

        /// <summary>
        /// Each poll sends a new "screen" command and waits for a fresh dump.
        /// </summary>
        public string WaitForScreen(Func<string, bool> done, string what, int seconds = 40) => Until(Screen, done, what, seconds);

        /// <summary>
        /// A missing file gives an empty object. A failed read or parse, for example while the app
        /// is rewriting the file, is retried 20 times, 100 ms apart, and the 21st failure is
        /// thrown.
        /// </summary>
        public JObject Realm()
        {
            var file = Path.Combine(DataDir, "app", "default.realm.json");
            for (int i = 0; ; i++)
            {
                try { return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject(); }
                catch (Exception) when (i < 20) { Thread.Sleep(100); }
            }
        }

        /// <summary>
        /// The store is keyed by full type name, so model "Locales" is read from
        /// "FCMNotifications.Models.Locales". A type that is absent gives an empty array.
        /// </summary>
        public JArray Stored(string model) => (JArray)Realm()["FCMNotifications.Models." + model] ?? new JArray();

        /// <summary>
        /// Looks only at the current Server, so requests made before a StopServer and StartServer
        /// are not found.
        /// </summary>
        public JsonObject WaitForRecord(string page, Func<JsonObject, bool> match = null, int seconds = 40)
            => Until(() => Server.RecordsOf(page).LastOrDefault(r => match == null || match(r)), r => r != null, "a " + page + " request", seconds);

        /// <summary>First start: types the device id, then waits for the sign-in sync to store the users.</summary>
        public void Register(string deviceId = "TABLET01")
        {
            WaitForScreen(s => s.Contains("DeviceIdSettings"), "the device-id screen");
            Send("type deviceIdChangeably " + deviceId);
            Send("click ayButton");
            // A non-empty AllUsersSTRING in the saved file shows that a Write has stored the
            // synced users.
            Until(() => Stored("AllUsersSTRING"), a => a.Count > 0, "the synced users");
        }

        /// <summary>
        /// Does not wait; callers wait for whichever screen the sign-in leads to.
        /// </summary>
        public void Login(string user, string password)
        {
            Send("type User " + user);
            Send("type Passw " + password);
            Send("click btnLogin");
        }

        /// <summary>Registers the device and signs in, waiting for the main screen.</summary>
        public string SignIn(string user = "joao", string password = "1234")
        {
            Register();
            Login(user, password);
            // The main screen is recognized by a Thread1 element with text in the dump.
            return WaitForScreen(s => s.Contains("Thread1 \""), "the main screen");
        }

        /// <summary>
        /// Each step has its own try, so an app that is already gone or a server that is already
        /// stopped does not keep the rest from running. Kill(true) also ends the app's child
        /// processes.
        /// </summary>
        public void Dispose()
        {
            try { if (!app.HasExited) app.Kill(true); } catch (InvalidOperationException) { }
            try { StopServer(); } catch (Exception) { }
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
