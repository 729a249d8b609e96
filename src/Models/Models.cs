/*
 * Declares the record shapes stored in the app's local Realm database, plus two plain classes for
 * notification JSON. Each RealmObject subclass becomes a Realm table, and its auto-properties
 * become persisted columns. Notify and AllNotifications do not derive from RealmObject, so Realm
 * never stores them directly. No class marks a primary key, so every Id here is ordinary data and
 * Realm accepts duplicate values.
 */
using System.Collections.Generic;
using Realms;

namespace FCMNotifications.Models
{
    /// <summary>
    /// Preserve on the class and on each property stops the linker from stripping members that
    /// Realm reaches only through reflection.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class HTMLSaves : RealmObject
    {
        
        /// <summary>
        /// This Id is a string, unlike the int Id of the request classes.
        /// </summary>
        [Realms.Preserve]
        public string Id { get; set; }
        [Realms.Preserve]
        public string html { get; set; }
    }


    [Preserve(AllMembers = true)]
    public class DBRequests : RealmObject
    {
        /// <summary>
        /// Realm does not enforce uniqueness on this Id, so callers must assign distinct values if
        /// lookups depend on them.
        /// </summary>
        [Realms.Preserve]
        public int Id { get; set; }
        [Realms.Preserve]
        public string URLRequest { get; set; }
    }


    [Preserve(AllMembers = true)]
    public class WaitTime : RealmObject
    {
        /// <summary>
        /// All three values are kept as strings, and nothing here converts or validates them.
        /// </summary>
        [Realms.Preserve]
        public string img { get; set; }

        [Realms.Preserve]
        public string timebackground { get; set; }

        [Realms.Preserve]
        public string atualizarhtml { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class QuiRequests : RealmObject
    {
        [Realms.Preserve]
        public int Id { get; set; }
        [Realms.Preserve]
        public string URLRequest { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class ImageSaves : RealmObject
    {
        [Realms.Preserve]
        public string saveStrBASE { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class TokenFirebase : RealmObject
    {
        [Realms.Preserve]
        public string TokenFirebases { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class CheckListRequests : RealmObject
    {
        [Realms.Preserve]
        public int Id { get; set; }
        [Realms.Preserve]
        public string URLRequest { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class ImageRequests : RealmObject
    {
        [Realms.Preserve]
        public string imageName { get; set; }
        [Realms.Preserve]
        public int FromCamp { get; set; }
        [Realms.Preserve]
        public string base64Image { get; set; }
        /// <summary>
        /// This is stored as a binary column next to the Base64 string, so one record can carry
        /// both a text form and a raw form.
        /// </summary>
        [Realms.Preserve]
        public byte[] imageArray { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class TimeForGeolocalizationSends : RealmObject
    {
        [Realms.Preserve]
        public int timeDB { get; set; }
        [Realms.Preserve]
        public int timeReload { get; set; }
        [Realms.Preserve]
        public int timeZone { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class MsgsDBSaves : RealmObject
    {
        [Realms.Preserve]
        public int Id { get; set; }
        [Realms.Preserve]
        public string message { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class NotifyDB : RealmObject
    {
        [Realms.Preserve]
        public string allMsg { get; set; }
    }

    //json notify
    public class Notify
    {
        /// <summary>
        /// Every field, including the id and the date, is a string, so deserialized values keep the
        /// exact text of the JSON.
        /// </summary>
        public string iduser { get; set; }
        public string Id { get; set; }
        public string dt { get; set; }
        public string tit { get; set; }
        public string msg { get; set; }
        public string areUsed { get; set; }
    }
    public class AllNotifications
    {
        /// <summary>
        /// Wraps the notification list under a notify property, so a whole payload deserializes
        /// into one object.
        /// </summary>
        public List<Notify> notify { get; set; }
    }
}
