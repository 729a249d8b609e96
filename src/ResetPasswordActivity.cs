/*
 * Lets a user set a new password, which must be at least four characters and match its
 * confirmation. It is then sent in a GET with the user id and device id. On success, the main and
 * sign-in tasks close and a fresh sign-in screen opens. The exit button also sends a logout
 * request first; if that request throws, its URL is saved in a DBRequests row.
 */
using System;

using Android.App;
using Android.OS;
using Android.Widget;
using Android.Net;
using System.Net.Http;
using Android.Runtime;
using FCMNotifications.Controllers;
using FCMNotifications.Models;
using Newtonsoft.Json;
using Realms;

namespace FCMNotifications
{
    [Activity(Label = "ResetPasswordActivity", Theme = "@style/AppTheme.NoActionBar")]
    public class ResetPasswordActivity : Activity
    {
        public EditText ConfirmNewPassword;
        public EditText NewPassword;
        public string userID;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);


            SetContentView(Resource.Layout.activity_resetpassword);


            // A missing extra leaves a placeholder text as the user id, which is then sent in the
            // requests as it is.
            userID = Intent.GetStringExtra("MyData") ?? "Data not available";

            Button btnUploadPassword = FindViewById<Button>(Resource.Id.buttonResetPassword);
            Button btnUploadCancel = FindViewById<Button>(Resource.Id.buttonCancel);
            NewPassword = FindViewById<EditText>(Resource.Id.NewPassword);
            ConfirmNewPassword = FindViewById<EditText>(Resource.Id.ConfirmNewPassword);

            btnUploadCancel.Click += BtnCancel_Click;
            btnUploadPassword.Click += BtnSend_Click;

            Button buttonExitPass = FindViewById<Button>(Resource.Id.buttonExitPass);
            buttonExitPass.Click += ResetPasswordActivity_Click;

            new MessageSetup(5, this);
        }

        /// <summary>
        /// SetLoginOut is async void and is not awaited, so the screens switch while its request
        /// may still be running.
        /// </summary>
        private void ResetPasswordActivity_Click(object sender, EventArgs e)
        {
            SetLoginOut();

            MainActivity.ctx?.FinishAndRemoveTask();
            SignInAndLogin.login.FinishAndRemoveTask();
            StartActivity(typeof(SignInAndLogin));
            Finish();
        }

        async void SetLoginOut()
        {
            string URLSet = "login.asp?pwd=YOUR_API_PASSWORD&dt=" + DateTime.Now.ToString() + "&iduser=" + System.Uri.EscapeDataString(userID) + "&disp=" + GeneralAppInfo.DeviceId + "&login=0&lat=" + GeneralAppInfo.lat + "&lon=" + GeneralAppInfo.longt;
            NetworkREST NetWork = new NetworkREST();

            // The query is appended to the shared base URL, and only the user id is escaped.
            string UrlLogin = GeneralAppInfo.baseNetwork_URL + URLSet;

            try
            {
                var response = await NetWork.GetFromServer("GET", UrlLogin, this);



                // A success body is read and ignored. A failure body is parsed as a MessageError
                // and its text is shown in a popup.
                if (response.IsSuccessStatusCode == true)
                {
                    await response.Content.ReadAsStringAsync();
                }
                else
                {
                    var messageError = JsonConvert.DeserializeObject<MessageError>(await response.Content.ReadAsStringAsync());
                    androidAllUseClass.showMessagePopUp(this, "Erro ", messageError.error);
                }
            }
            catch (Exception)
            {
                // Any exception saves the URL as a DBRequests row. Errors while storing are
                // ignored.
                try
                {
                    Realm _realm = Realm.GetInstance();
                    _realm.Write(() =>
                    {
                        var item_master = new DBRequests() { URLRequest = UrlLogin };
                        _realm.Add<DBRequests>(item_master);
                    });
                }
                catch
                {
                }
            }
        }

        private void BtnSend_Click(object sender, EventArgs e)
        {
            // A length over 3 means at least four characters. The match check runs only after the
            // length check passes.
            if (NewPassword.Text.Length > 3)
            {
                if (NewPassword.Text == ConfirmNewPassword.Text)
                {
                    POSTChangePassword();
                }
                else
                {
                    androidAllUseClass.showMessagePopUp(this, "Erro !", "Os campos Nova Senha e Confirmação da Senha não correspondem");
                }
            }
            else
            {
                androidAllUseClass.showMessagePopUp(this, "Erro !", "A senha precisa ter ao menos 4 caracteres");

            }


        }

        /// <summary>
        /// Returns to the sign-in screen without sending a logout request.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            MainActivity.ctx?.FinishAndRemoveTask();
            SignInAndLogin.login.FinishAndRemoveTask();
            StartActivity(typeof(SignInAndLogin));
        }

        /// <summary>
        /// Sends the new password and the user id, both escaped, in the query. On success it shows
        /// a popup and returns to a fresh sign-in screen. On an error status it shows the raw
        /// response body, and on an exception it shows the exception message.
        /// </summary>
        public async void POSTChangePassword()
        {
            try
            {
                NetworkREST NetWork = new NetworkREST();

                var response = await NetWork.GetFromServer("GET", "http://www.bridanex.com.br:80/app/pass.asp?pwd=YOUR_API_PASSWORD&iduser=" + System.Uri.EscapeDataString(userID) + "&ns=" + System.Uri.EscapeDataString(NewPassword.Text ?? "") + "&disp=" + SignInAndLogin.DeviceId, this);

                if (response.IsSuccessStatusCode == true)
                {
                    androidAllUseClass.showMessagePopUp(this, "Sucesso !", "Senha alterada com sucesso !");
                    MainActivity.ctx?.FinishAndRemoveTask();
                    SignInAndLogin.login.FinishAndRemoveTask();
                    StartActivity(typeof(SignInAndLogin));
                    Finish();
                }
                else
                {
                    androidAllUseClass.showMessagePopUp(this, "ERRO ENCONTRADO", await response.Content.ReadAsStringAsync());
                }


            }
            catch (Exception ex)
            {
                androidAllUseClass.showMessagePopUp(this, "ERRO NA CONEXÃO", ex.Message);
            }
        }
    }
}
