/*
 * Stores the refreshed Firebase instance token in Realm whenever Firebase reports a token change.
 * The token is kept as the only TokenFirebase record and is also written to the debug log.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Firebase.Iid;
using FCMNotifications.Models;
using Realms;
using static Android.App.Notification;

namespace FCMNotifications
{
    [Service, IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Android.Util.Log.Debug(TAG, "Refreshed token: " + refreshedToken);
            SendRegistrationToServer(refreshedToken);
        }
        void SendRegistrationToServer(string token)
        {
            SendToken(token);
        }
        private void SendToken(string token)
        {
            try
            {
                var realm = Realm.GetInstance();
                // Removing every TokenFirebase before adding inside one transaction leaves a
                // single token; exceptions are swallowed, so a failed write leaves no trace.
                realm.Write(() =>
                {
                    realm.RemoveAll<TokenFirebase>();
                    TokenFirebase local = new TokenFirebase{ TokenFirebases = token };
                    realm.Add(local);
                });
            }
            catch (Exception){}
        }
    }
}
