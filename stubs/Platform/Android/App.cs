// Stand-in for Mono.Android's Android.App: activities, services, dialogs and notifications,
// driven by Android.Emulation.Phone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Emulation;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public string Logo { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public class Application : Context
    {
        public static Context Context => Phone.ApplicationContext;
    }

    public class ActionBar { }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Activity : Context
    {
        internal bool Resumed, Stopped, Created;
        internal Activity Caller;
        internal int RequestCode;
        internal View Content;

        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public Application Application => (Application)Phone.ApplicationContext;
        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
        public bool IsFinishing { get; internal set; }
        public LayoutInflater LayoutInflater => new LayoutInflater { Owner = this };

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }

        internal void PerformCreate() { Created = true; OnCreate(null); }
        internal void PerformResume() { Stopped = false; Resumed = true; OnResume(); }
        internal void PerformPause() { Resumed = false; OnPause(); }
        internal void PerformStop() { Stopped = true; OnStop(); }
        internal void PerformDestroy()
        {
            Phone.Dialogs.RemoveAll(d => d.Owner == this);
            OnDestroy();
        }
        internal void DeliverResult(int requestCode, Result result, Intent data) => OnActivityResult(requestCode, result, data);

        public virtual void Finish()
        {
            IsFinishing = true;
            Phone.Post(() => Phone.FinishNow(this));
        }

        public void FinishAndRemoveTask() => Phone.Post(Phone.FinishTask);

        public void RunOnUiThread(Action action)
        {
            if (Phone.IsUiThread) action();
            else Phone.Post(action);
        }

        public void SetContentView(int layoutResId) => Content = LayoutInflater.Inflate(this, layoutResId);

        public T FindViewById<T>(int id) where T : View => Content?.Find(id) as T;

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            if (intent.Action == Intent.ActionChooser)
            {
                Phone.PendingPick = (this, requestCode);
                Phone.Print("activity", "chooser: " + intent.ChooserTitle + " (answer with: pick PATH)");
                return;
            }
            Phone.Post(() => Phone.Launch(intent, this, requestCode));
        }
    }

    public enum StartCommandResult { NotSticky = 2, Sticky = 1 }

    [Flags]
    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public abstract class Service : Context
    {
        public abstract Android.OS.IBinder OnBind(Intent intent);
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }

        public void StartForeground(int id, Notification notification)
            => Phone.Print("notification", "foreground (#" + id + "): " + notification.Title + " - " + notification.Text);
    }

    public class Dialog : Java.Lang.Object
    {
        internal Context Owner;
        internal string Title, Message;
        internal readonly List<(string text, EventHandler<DialogClickEventArgs> handler)> Buttons = new List<(string, EventHandler<DialogClickEventArgs>)>();

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        public void Show() => Phone.ShowDialog(this);

        internal string Describe() => (Title == null ? "" : Title + ": ") + Message + " [" + string.Join("] [", Buttons.Select(b => b.text)) + "]";

        internal void Press(string text)
        {
            var button = Buttons.First(b => b.text == text);
            button.handler?.Invoke(this, new DialogClickEventArgs());
            Phone.Dialogs.Remove(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void Cancel()
        {
            Phone.Dialogs.Remove(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    public class AlertDialog : Dialog
    {
        public void SetTitle(string title) => Title = title;
        /// <summary>
        /// The icon is dropped in this stub, unlike Android, which shows it in the dialog's title.
        /// </summary>
        public void SetIcon(int iconId) { }
        public void SetMessage(string message) => Message = message;
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => Buttons.Add((text, handler));

        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();
            public Builder(Context context) { dialog.Owner = context; }
            public event EventHandler<AdapterView.NothingSelectedEventArgs> NothingSelected;
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            /// <summary>
            /// Each call here adds another button. On Android, a second positive or negative button
            /// replaces the first, and Create builds a new dialog on each call rather than
            /// returning the same one.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Buttons.Add((text, handler)); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Buttons.Add((text, handler)); return this; }
            public AlertDialog Create() => dialog;
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text;
        internal PendingIntent ContentIntent;

        public class Builder
        {
            readonly Notification notification = new Notification();
            /// <summary>
            /// The channel id is ignored, and the sound, small icon and ongoing flag are not kept.
            /// On Android these shape the posted notification.
            /// </summary>
            public Builder(Context context, string channelId) { }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetOngoing(bool ongoing) => this;
            public Notification Build() => notification;
        }
    }

    public enum NotificationImportance { Default = 3 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing in this stub; Android registers the channel, with its importance and
        /// description, with the system.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }
    }

    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 0x08000000, OneShot = 0x40000000 }

    /// <summary>
    /// As on Android, one PendingIntent lives per request code and target: asked again for an equal
    /// intent (extras aside), it hands back the live one, whose extras change only with
    /// UpdateCurrent. A OneShot one is dropped once sent.
    /// </summary>
    public class PendingIntent : Java.Lang.Object
    {
        static readonly List<PendingIntent> live = new List<PendingIntent>();
        int requestCode;
        bool oneShot;
        internal Intent Intent;

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            bool oneShot = flags.HasFlag(PendingIntentFlags.OneShot);
            lock (live)
            {
                var same = live.FirstOrDefault(p => p.requestCode == requestCode && p.oneShot == oneShot && p.Intent.Component == intent.Component
                    && p.Intent.Action == intent.Action && p.Intent.Data?.ToString() == intent.Data?.ToString());
                if (same == null) live.Add(same = new PendingIntent { requestCode = requestCode, oneShot = oneShot, Intent = intent });
                else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent)) same.Intent = intent;
                return same;
            }
        }

        internal Intent Send()
        {
            lock (live) if (oneShot) live.Remove(this);
            return Intent;
        }
    }

    public enum Importance { Foreground = 100, Background = 400 }

    public class ActivityManager : Java.Lang.Object
    {
        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; }
        }

        /// <summary>
        /// Importance depends only on whether some activity is resumed. A running foreground
        /// service therefore gives Background here, unlike Android.
        /// </summary>
        public static void GetMyMemoryState(RunningAppProcessInfo outState)
            => outState.Importance = Phone.AnyResumed ? Importance.Foreground : Importance.Background;
    }
}
