using Android.App;
using Android.Content;
using Android.OS;

namespace FCMNotifications
{
    /// <summary>
    /// Opened by a push notification that carries a URL (extra "URL"): it opens that URL and closes.
    /// </summary>
    [Activity(Label = "callbackNotification", Theme = "@style/AppTheme.NoActionBar")]
    public class callbackNotification : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var url = Intent.GetStringExtra("URL") ?? "";
            StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
            Finish();
        }
    }
}
