/*
 * Wraps one HttpClient per instance to call a REST server and an image upload endpoint, returning
 * the raw HttpResponseMessage or null. All three request methods share one body check: on a
 * success status the body is parsed as MessageError, and a non-empty error field keeps the
 * response only when it equals "V". Any other non-empty value yields null, while an empty field or
 * a parse failure keeps the response. Callers must handle null, and also failure statuses, because
 * GetFromServer passes non-success responses through.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Android.App;
using Newtonsoft.Json;
using Realms;

namespace FCMNotifications.Controllers
{
    public class NetworkREST
    {
        /// <summary>
        /// Static, so it counts GetFromServer calls across every instance, incremented before the
        /// request is sent, so failed requests are counted too.
        /// </summary>
        public static int numberRequisitions = 0;
        HttpClient client;
        protected string verify_HeaderCode = "VERIFY_TOKEN_PLACEHOLDER";
        protected string verify_BodyCode;
        /// <summary>
        /// Every request from this instance carries the VerifyToken header and gives up after six
        /// seconds; a timeout surfaces as an exception that each method catches.
        /// </summary>
        public NetworkREST()
        {
            client = new HttpClient();
            client.BaseAddress = new Uri(GeneralAppInfo.baseNetwork_URL);
            client.DefaultRequestHeaders.Add("VerifyToken", verify_HeaderCode);
            client.Timeout = TimeSpan.FromSeconds(6);
        }

        public async Task<HttpResponseMessage> UploadUserPictureApiCommand(string PictureByted, string imageWithName, Android.App.Activity act) {
            try {
                objSend send = new objSend();
                send.pwd = "PASSWORD_PLACEHOLDER";
                // Strips colons, slashes, spaces and the AM/PM markers, so "10:15 PM" becomes
                // "1015"; the result goes in chave.
                send.chave = imageWithName.Replace(":", "").Replace("/", "").Replace(" ", "").Replace("PM", "").Replace("AM", "");
                send.im1 = PictureByted;
                var json = JsonConvert.SerializeObject(send);
                var stringer = new StringContent(json);
                    // An absolute URI, so the client's base address does not apply; unlike
                    // GetFromServer, a non-success status returns null.
                    var response_returning = await client.PostAsync("http://www.upload-host.example:80/app/saveimg.asp", stringer);
                    if (response_returning.IsSuccessStatusCode) {
                        try {
                            MessageError messagresponse = JsonConvert.DeserializeObject<MessageError>(await response_returning.Content.ReadAsStringAsync());
                            if (messagresponse != null && !String.IsNullOrEmpty(messagresponse.error) && messagresponse.error != "") {
                                if (messagresponse.error == "V") {
                                    return (response_returning);
                                }
                                else { return null; }
                            }
                            else { return (response_returning); } }
                        catch { return (response_returning); }
                }
                else { return null; }
            } catch {
                return null;
            }
          
        }

        public async Task<HttpResponseMessage> GetFromServer(string HTTPMethodType, string endPoint, Android.App.Activity CTX) {
           
            
            try {
                NetworkREST.numberRequisitions++;
                // Swaps the fixed query fragment for the current user and device ids; endpoints
                // without that exact fragment are sent unchanged.
                endPoint = endPoint.Replace("iduser=2345&disp=AS45D4", "iduser=" + MainActivity.userId + "&disp=" + GeneralAppInfo.DeviceId);

                HttpResponseMessage response = await client.GetAsync(endPoint);

                if (response.IsSuccessStatusCode)
                {
                    try
                    {
                        string msg_json = await response.Content.ReadAsStringAsync();
                        // A body of exactly {"null"} means no data and yields null before any
                        // parsing.
                        if (!String.IsNullOrEmpty(msg_json) && msg_json == "{\"null\"}") {
                            return null;
                        }
                        MessageError messagresponse= JsonConvert.DeserializeObject<MessageError>(msg_json);
                    if (messagresponse != null && !String.IsNullOrEmpty(messagresponse.error) && messagresponse.error != "")
                    {
                        if (messagresponse.error == "V")
                        {
                            return (response);
                        }
                        else { return null; }
                    }
                    else return (response);
                    }
                    catch { return (response); }
                }
                else { return (response); }
            } catch {
            }
            // Reached only after a caught exception, so network failures give null while failure
            // statuses give the response.
            return null;

        }

        /// <summary>
        /// Request body for the upload; Newtonsoft serialises the public fields under the names
        /// pwd, chave and im1.
        /// </summary>
        public class objSend {
            public string pwd;
            public string chave;
            public string im1;
        }


        /// <summary>
        /// ctx is used only to show the connection error popup when an exception is caught.
        /// </summary>
        public async Task<HttpResponseMessage> GeneralPostMethod(StringContent StringersToADD, Activity ctx, string methodType, string finalURL)
        {
            try
            {
                HttpResponseMessage response;
                finalURL = finalURL.Replace("iduser=2345&disp=AS45D4", "iduser=" + MainActivity.userId + "&disp=" + GeneralAppInfo.DeviceId);
                // Only the exact upper-case "GET", "POST" and "PUT" are accepted; anything else
                // returns null without sending.
                switch (methodType)
                {
                    case "GET":
                        // Prepends baseNetwork_URL, so finalURL must be relative to it; GET
                        // ignores StringersToADD.
                        response = await client.GetAsync(GeneralAppInfo.baseNetwork_URL + finalURL);
                        break;
                    case "POST":
                        response = await client.PostAsync(GeneralAppInfo.baseNetwork_URL + finalURL, StringersToADD);
                        break;
                    case "PUT":
                        response = await client.PutAsync(GeneralAppInfo.baseNetwork_URL + finalURL, StringersToADD);
                        break;
                    default:
                        return null;
                }

                // A non-success status returns null silently, whereas an exception shows the popup
                // with its stack trace before returning null.
                if (response.IsSuccessStatusCode)
                {
                    try
                    {
                        MessageError messagresponse = JsonConvert.DeserializeObject<MessageError>(await response.Content.ReadAsStringAsync());
                        if (messagresponse != null && !String.IsNullOrEmpty(messagresponse.error) && messagresponse.error != "")
                        {
                            if (messagresponse.error == "V")
                            {
                                return (response);
                            }
                            else { return null; }
                        }
                        else return (response);
                    }
                    catch { return (response); }
                }
                else {
                    return null; }
            }
            catch (Exception ex)
            { androidAllUseClass.showMessagePopUp(ctx, "Erro de conexão", "Verifique sua conexão com a internet ou tente novamente mais tarde  "+ex.StackTrace); return null; }
        }
    }
}
