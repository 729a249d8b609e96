/*
 * Realm-stored record types: each class derives from RealmObject, so its public auto-properties
 * are persisted as that type's columns. The classes hold data only and do not reference one
 * another.
 */
using Realms;
using System.Timers;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Android.App;


namespace FCMNotifications.Models
{
    public class UserDB : RealmObject

    {
        /// <summary>
        /// A plain field, not an auto-property, so Realm does not persist it and its value lasts
        /// only while this object is in memory.
        /// </summary>
        internal int compressNumber;

        #region [CAMPOS DO BANCO REALM]
        /// <summary>
        /// No PrimaryKey attribute is declared, so Realm does not enforce that two stored users
        /// have different id values.
        /// </summary>
        public int id { get; set; }
        public string _username { get; set; }
        public string _password { get; set; }
        public string idUser { get; set; }
        public string UserURL { get; set; }
        public string Project { get; set; }
        public string lblUser { get; set; }
        public string name { get; set; }
        public int intime { get; set; }

        public int urltime { get; set; }

        public int logoffTime { get; set; }

        public int notificationTime { get; set; }
        public int eventid { get; set; }
        public string bt_connecting { get; set; }
        public int bt_delaying { get; set; }
        /// <summary>
        /// Stored as a single string, so any list of several entries has to be packed into and
        /// split out of this text by its callers.
        /// </summary>
        public string bt_macs { get; set; }

        //-- PESO

        public string bt_peso { get; set; }
        public string bt_data { get; set; }
        public int bt_len { get; set; }
        public int bt_endpacote { get; set; }

        public int timeZone { get; set; }

        #endregion

    }

    /// <summary>
    /// Holds one string and no key, so saving again adds another object rather than replacing the
    /// earlier one.
    /// </summary>
    public class AllUsersSTRING : RealmObject
    {
        public string AllJSON { get; set; }
    }
    public class DeviceID : RealmObject
    {
        public string idDev { get; set; }

    }

    public class FormSave : RealmObject
    {
        public string Id { get; set; }
        public string ResponsesText { get; set; }
        public string responseID { get; set; }
    }

    public class Locales : RealmObject
    {
        public string Id { get; set; }
        /// <summary>
        /// Coordinates are kept as strings, so callers must parse them before doing any numeric
        /// work.
        /// </summary>
        public string lat { get; set; }
        public string longt { get; set; }
    }

    public class AllMsgsSave : RealmObject
    {
        public string JSONSame { get; set; }
    }

    /// <summary>
    /// Id is an ordinary string here, so several forms may share the same Id.
    /// </summary>
    public class CheckListForm : RealmObject
    {
        public string Id { get; set; }
        public string QuestionAnswers { get; set; }
    }
}
