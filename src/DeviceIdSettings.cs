/*
 * Lets the user pick or type a device ID, stores it in Realm with a random number and the OS
 * release, sends the Firebase token, and reopens sign-in. On open, if an ID is already stored, the
 * server is asked for the IDs linked to it, and they are listed. Tapping one fills the text box
 * and confirms it like the button does. Confirming first deletes every stored DeviceID, so
 * DeviceIdSet then finds none and writes the new one.
 */
using FCMNotifications.Controllers;
using FCMNotifications.Models;
using Newtonsoft.Json;
using Realms;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Provider;
using Android.Views;

namespace FCMNotifications
{
    [Activity(Label = "DeviceIdSettings", Theme = "@style/AppTheme.NoActionBar")]
    public class DeviceIdSettings : Activity
    {
        EditText deviceIdText;
        /// <summary>
        /// IDs from the server; List_ItemClick indexes it by list position, since the adapter is
        /// built from this array.
        /// </summary>
        string[] deviceIds;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            SetContentView(Resource.Layout.existingIDs);
            deviceIdText = FindViewById<EditText>(Resource.Id.deviceIdChangeably);
            ListView lstDevices = FindViewById<ListView>(Resource.Id.myListView);
            FindViewById<Button>(Resource.Id.ayButton).Click += DeviceIdSettings_Click;
            GetDevices(lstDevices);
           
        }

        /// <summary>
        /// Runs only when a DeviceID is already stored. The inputs stay hidden until the server
        /// answers, and an empty list goes straight to sign-in.
        /// </summary>
        private async void GetDevices(ListView list)
        {
            NetworkREST networkREST = new NetworkREST();
            Realm _realm = Realm.GetInstance();
            var storedIds = _realm.All<DeviceID>();
            if (storedIds.FirstOrDefault() != null)
            {
                FindViewById<EditText>(Resource.Id.deviceIdChangeably).Visibility = ViewStates.Invisible;
                FindViewById<Button>(Resource.Id.ayButton).Visibility = ViewStates.Invisible;
                // The stored idDev already carries the "&nsr=...&build=..." suffix, so those
                // values go into this URL as query parameters too.
                string Url =  GeneralAppInfo.ENDPOINT_GET_DISPS + "&disp=" + storedIds.FirstOrDefault().idDev;
                try
                {
                    HttpResponseMessage responseFromAPI = await networkREST.GetFromServer("GET", Url, this);
                    if (responseFromAPI != null)
                    {
                        if (responseFromAPI.IsSuccessStatusCode)
                        {
                            // The server returns the IDs as one '*'-separated string.
                            deviceIds = JsonConvert.DeserializeObject<idDevs>(await responseFromAPI.Content.ReadAsStringAsync()).lista.Split('*', StringSplitOptions.RemoveEmptyEntries);
                            if (deviceIds != null && deviceIds.Length > 0)
                            {
                                ArrayAdapter<String> fileList = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleListItem1, deviceIds);
                                list.Adapter = fileList;
                                // Tapping an item confirms it at once; there is no second step.
                                list.ItemClick += List_ItemClick;
                            }

                            // An empty list goes straight to sign-in.
                            if (deviceIds == null || deviceIds.Length == 0)
                            {
                                StartActivity(typeof(SignInAndLogin));
                                Finish();
                            }
                        }
                    }
                    else
                    {
                        // A null response only shows a message; the inputs come back below.
                        Toast.MakeText(this, "Não encontramos dispositivos", ToastLength.Long).Show();
                    }
                }
                catch
                { Toast.MakeText(this, "Não encontramos dispositivos", ToastLength.Long).Show(); }
                // The inputs are shown again however the request ended, so the user can type an
                // ID.
                FindViewById<EditText>(Resource.Id.deviceIdChangeably).Visibility = ViewStates.Visible;
                FindViewById<Button>(Resource.Id.ayButton).Visibility = ViewStates.Visible;
            }
          
        }

        private void List_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            EditText ed = FindViewById<EditText>(Resource.Id.deviceIdChangeably);
            ed.Text = deviceIds[e.Position];
            Toast.MakeText(this, ed.Text, ToastLength.Short).Show();
            DeviceIdSettings_Click(sender, e);
        }

        private void DeviceIdSettings_Click(object sender, EventArgs e)
        {
            Realm _realm = Realm.GetInstance();
            _realm.Write(() =>
            {
                _realm.RemoveAll<DeviceID>();
            });
            DeviceIdSet();
        }

        private void DeviceIdSet()
        {
            try
            {
                Realm _realm = Realm.GetInstance();
                var storedIds = _realm.All<DeviceID>();
                if (storedIds.FirstOrDefault() != null)
                { 
                    // This branch closes both the main and sign-in tasks; the write branch closes
                    // only sign-in.
                    MainActivity.ctx.FinishAndRemoveTask();
                    SignInAndLogin.login.FinishAndRemoveTask();
                    StartActivity(typeof(SignInAndLogin));
                    Finish();
                }
                else
                {
                    Random random = new Random();
                    // Next(10000, 900000) gives 10000 to 899999; typing "AB12" with 523411 and
                    // release "11" stores "AB12&nsr=523411&build=11".
                    string valueID = "&nsr=" + random.Next(10000, 900000) + "&build=" + Build.VERSION.Release;
                    _realm.Write(() =>
                    {
                        _realm.RemoveAll<DeviceID>();
                        var device = new DeviceID { idDev = FindViewById<TextView>(Resource.Id.deviceIdChangeably).Text + valueID};
                        _realm.Add(device, false);
                    });
                    // Only the typed text goes to GetToken. The call is not awaited, so sign-in
                    // opens while the request runs.
                    GetToken(FindViewById<TextView>(Resource.Id.deviceIdChangeably).Text);
                    SignInAndLogin.login.FinishAndRemoveTask();
                    StartActivity(typeof(SignInAndLogin));
                    Finish();
                   
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs only when a token is stored; the response is not read, and any error is swallowed.
        /// </summary>
        public async void GetToken(string deviceId)
        {
            try
            {
                Realm _realm = Realm.GetInstance();
                var tokenValue = _realm.All<TokenFirebase>();
                if (tokenValue.FirstOrDefault() != null)
                { 
                    string token = tokenValue.FirstOrDefault().TokenFirebases;
                    NetworkREST networkREST = new NetworkREST();

                    // The escaped ID is put after "&disp=" and the token is appended raw; for ID
                    // "AB 1" the URL has "&disp=AB%201".
                    HttpResponseMessage responseFromAPI = await networkREST.GetFromServer("GET", GeneralAppInfo.ENDPOINT_SET_TOKEN_ON.Replace("&disp=","&disp="+Uri.EscapeDataString(deviceId ?? string.Empty)) + token , null);
                }
            }
            catch { }
        }
    }
}
