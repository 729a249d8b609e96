// Stand-in for the Android runtime (Mono.Android on a phone): the one UI thread with its
// SynchronizationContext, the task stack with Android's order of lifecycle calls, started
// services, dialogs, notifications and the device input a person gives. Not a real Android.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Emulation
{
    public static class Phone
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread uiThread;
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        internal static readonly List<Notification> Notifications = new List<Notification>();
        internal static bool InBackground;
        internal static (Activity activity, int requestCode)? PendingPick;
        internal static Assembly App;
        public static TextWriter Out = Console.Out;
        public static readonly Context ApplicationContext = new Application();

        public static bool IsUiThread => Thread.CurrentThread == uiThread;

        /// <summary>Starts the UI thread and the app's launcher activity.</summary>
        public static void Start(Assembly app)
        {
            App = app;
            uiThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            uiThread.Start();
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Post(() => Launch(new Intent(ApplicationContext, launcher) { Action = "android.intent.action.MAIN" }, null, -1));
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var work in queue.GetConsumingEnumerable())
            {
                // A work item that throws is printed and the loop goes on, where Android would end
                // the app's process on an uncaught exception.
                try { work(); }
                catch (Exception e) { Print("crash", e.GetType().Name + ": " + e.Message); }
            }
        }

        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
        }

        public static void Post(Action work) => queue.Add(work);

        /// <summary>Runs work on the UI thread and waits for it.</summary>
        public static void Invoke(Action work)
        {
            if (IsUiThread) { work(); return; }
            using var done = new ManualResetEventSlim();
            Post(() => { try { work(); } finally { done.Set(); } });
            done.Wait();
        }

        public static void Print(string kind, string text)
        {
            lock (Out) { Out.WriteLine("[" + kind + "] " + text); Out.Flush(); }
        }

        public static string Setting(string name, string fallback = null)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        internal static Activity Top => Stack.LastOrDefault();

        internal static bool AnyResumed => !InBackground && Stack.Any(a => a.Resumed);

        internal static void Launch(Intent intent, Activity caller, int requestCode)
        {
            if (intent.Component == null)
            {
                // An intent with no component starts nothing here and is only printed, where
                // Android resolves it to a matching app.
                if (intent.Action == Intent.ActionView) Print("intent", "view " + intent.Data);
                else if (intent.LaunchPackage != null) Print("intent", "launch " + intent.LaunchPackage);
                else Print("intent", intent.Action + " " + intent.Data);
                return;
            }
            // An intent naming a type that is not an activity is dropped without error, where
            // Android throws ActivityNotFoundException.
            if (!typeof(Activity).IsAssignableFrom(intent.Component)) return;
            InBackground = false;
            var below = Top;
            if (below != null && below.Resumed) below.PerformPause();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            Stack.Add(activity);
            Print("activity", intent.Component.Name);
            activity.PerformCreate();
            if (!activity.IsFinishing)
            {
                activity.PerformResume();
                activity.OnWindowFocusChanged(true);
            }
            if (below != null && !below.Stopped && below != activity && Stack.Contains(below)) below.PerformStop();
        }

        internal static void FinishNow(Activity activity)
        {
            if (!Stack.Contains(activity)) return;
            if (activity == Top)
            {
                if (activity.Resumed) activity.PerformPause();
                Stack.Remove(activity);
                var below = Top;
                if (below != null && !InBackground)
                {
                    below.PerformResume();
                    below.OnWindowFocusChanged(true);
                }
            }
            else Stack.Remove(activity);
            if (!activity.Stopped) activity.PerformStop();
            activity.PerformDestroy();
        }

        internal static void FinishTask()
        {
            foreach (var activity in Stack.AsEnumerable().Reverse().ToList())
            {
                activity.IsFinishing = true;
                Stack.Remove(activity);
                if (activity.Resumed) activity.PerformPause();
                if (!activity.Stopped) activity.PerformStop();
                activity.PerformDestroy();
            }
        }

        internal static void StartService(Intent intent)
        {
            if (!Services.TryGetValue(intent.Component, out var service))
            {
                service = (Service)Activator.CreateInstance(intent.Component);
                Services[intent.Component] = service;
                Print("service", "start " + intent.Component.Name);
            }
            // Flags are always 0 and the start id is always 1, where Android counts start ids up
            // with each start.
            service.OnStartCommand(intent, 0, 1);
        }

        internal static void StopService(Intent intent)
        {
            if (!Services.Remove(intent.Component, out var service)) return;
            Print("service", "stop " + intent.Component.Name);
            service.OnDestroy();
        }

        internal static T AppService<T>(string action) where T : Service
        {
            var type = App.GetTypes().First(t => typeof(T).IsAssignableFrom(t)
                && t.GetCustomAttribute<IntentFilterAttribute>()?.Actions.Contains(action) == true);
            return (T)Activator.CreateInstance(type);
        }

        internal static void Notify(int id, Notification notification)
        {
            // A repeated id adds another entry, where Android replaces the notification posted
            // under that id.
            Notifications.Add(notification);
            Print("notification", Notifications.Count + " (#" + id + "): " + notification.Title + " - " + notification.Text);
        }

        internal static void ShowDialog(Dialog dialog)
        {
            Dialogs.Add(dialog);
            Print("dialog", dialog.Describe());
        }
    }
}
