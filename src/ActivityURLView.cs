/*
 * Lists the URLRequest text of every DBRequests record in the default Realm. The records are
 * copied into an array once, in OnCreate, so records added while the screen is open show only when
 * the activity is created again.
 */
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using FCMNotifications.Models;
using Realms;

namespace FCMNotifications
{
    /// <summary>
    /// The service screen: one row for each request waiting in the DBRequests queue.
    /// </summary>
    [Activity(Label = "ActivityURLView", Theme = "@style/AppTheme.NoActionBar")]
    public class ActivityURLView : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_url_view);
            var urls = Realm.GetInstance().All<DBRequests>().Select(e => e.URLRequest).ToArray();
            FindViewById<ListView>(Resource.Id.listRequests).Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, urls);
        }
    }
}
