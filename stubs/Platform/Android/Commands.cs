// Stand-in for the phone's screen and sensors: one person's command a line (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Emulation
{
    public static partial class PhoneCommands
    {
        /// <summary>Runs one command; false once the person quits.</summary>
        public static bool Execute(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            string Rest(int from) => string.Join(" ", words.Skip(from));
            try
            {
                switch (words[0])
                {
                    case "quit": return false;
                    case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture))); break;
                    case "set": Environment.SetEnvironmentVariable(words[1], words.Length > 2 ? words[2] : null); break;
                    case "push": Push(Rest(1)); break;
                    default: Phone.Invoke(() => OnUiThread(words, Rest)); break;
                }
            }
            catch (Exception e) { Phone.Print("error", e.Message); }
            return true;
        }

        static void OnUiThread(string[] words, Func<int, string> rest)
        {
            switch (words[0])
            {
                case "screen": Phone.Out.Write(Screen()); Phone.Out.Flush(); break;
                case "type": View(words[1]).EnterText(rest(2)); break;
                case "click": View(words[1]).PerformClick(); break;
                case "longclick": View(words[1]).PerformLongClick(); break;
                case "touch": View(words[1]).PerformTouch(); break;
                case "select": ((AdapterView)View(words[1])).Choose(int.Parse(words[2])); break;
                case "dialog": Shown().Last(d => d.Buttons.Any(b => b.text == rest(1))).Press(rest(1)); break;
                case "back": if (Shown().Any()) Shown().Last().Cancel(); else Phone.Top?.OnBackPressed(); break;
                case "home": Home(); break;
                case "scan": if (!ZXing.Mobile.MobileBarcodeScanner.Read(rest(1))) Phone.Print("error", "no scan under way"); break;
                case "pick": Pick(rest(1)); break;
                case "token": Token(rest(1)); break;
                case "open": Phone.Launch(Phone.Notifications[int.Parse(words[1]) - 1].ContentIntent.Send(), null, -1); break;
                default: Phone.Print("error", "unknown command " + words[0]); break;
            }
        }

        /// <summary>The foreground activity's views that are not Gone, then the open dialog.</summary>
        public static string Screen()
        {
            var text = new StringBuilder();
            var top = Phone.Top;
            text.AppendLine("[screen] " + (top == null ? "(no activity)" : top.GetType().Name) + (Phone.InBackground ? " (in background)" : ""));
            top?.Content?.Describe(text, 1);
            foreach (var dialog in Shown()) text.AppendLine("[dialog] " + dialog.Describe());
            return text.AppendLine().ToString();
        }

        /// <summary>The dialogs over the foreground activity.</summary>
        static IEnumerable<Dialog> Shown() => Phone.Dialogs.Where(d => d.Owner == Phone.Top || !(d.Owner is Activity)).ToList();

        static View View(string name)
        {
            var parts = name.Split('#');
            int id = LayoutInflater.IdValue(parts[0]);
            var view = Phone.Top?.Content?.Tree().Where(v => v.Id == id && v.Id != 0).Skip(parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0).FirstOrDefault()
                ?? throw new InvalidOperationException("no view " + name + " on the screen");
            if (!view.Shown) throw new InvalidOperationException(name + " is not shown");
            return view;
        }

        static void Home()
        {
            var top = Phone.Top;
            if (Phone.InBackground)
            {
                Phone.InBackground = false;
                top?.PerformResume();
                top?.OnWindowFocusChanged(true);
                return;
            }
            Phone.InBackground = true;
            if (top != null && top.Resumed) top.PerformPause();
            if (top != null && !top.Stopped) top.PerformStop();
        }

        static void Pick(string path)
        {
            var pending = Phone.PendingPick ?? throw new InvalidOperationException("no picture is asked for");
            Phone.PendingPick = null;
            var result = path == "" ? Result.Canceled : Result.Ok;
            var data = path == "" ? null : new Intent { Data = Android.Net.Uri.Parse(new Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri) };
            pending.activity.DeliverResult(pending.requestCode, result, data);
        }

        static void Token(string value)
        {
            Firebase.Iid.FirebaseInstanceId.Instance.Token = value;
            Phone.AppService<Firebase.Iid.FirebaseInstanceIdService>("com.google.firebase.INSTANCE_ID_EVENT").OnTokenRefresh();
        }

        /// <summary>A push message: KEY=VALUE pairs, title= and body= make its notification part.</summary>
        static void Push(string pairs)
        {
            var data = new Dictionary<string, string>();
            string title = null, body = null;
            foreach (var pair in System.Text.RegularExpressions.Regex.Matches(pairs, "(\\w+)=(\"[^\"]*\"|\\S*)").Select(m => m.Groups))
            {
                var value = pair[2].Value.Trim('"');
                if (pair[1].Value == "title") title = value;
                else if (pair[1].Value == "body") body = value;
                else data[pair[1].Value] = value;
            }
            var service = Phone.AppService<Firebase.Messaging.FirebaseMessagingService>("com.google.firebase.MESSAGING_EVENT");
            Task.Run(() => service.OnMessageReceived(new Firebase.Messaging.RemoteMessage("push", data, title, body)))
                .ContinueWith(t => { if (t.Exception != null) Phone.Print("crash", t.Exception.InnerException.Message); }).Wait();
        }
    }
}
