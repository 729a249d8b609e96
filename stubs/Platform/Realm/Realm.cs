// Stand-in for Realm (Realms namespace): a small working replacement. Objects of each RealmObject
// type are kept in memory and every Write saves their public read-write properties to one JSON
// file in the app's data folder (FCM_DATA_DIR, else the user's local application data folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Realms
{
    public abstract class RealmObject { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    public class Realm
    {
        static readonly object gate = new object();
        static Dictionary<Type, List<RealmObject>> objects = new Dictionary<Type, List<RealmObject>>();
        static string loadedFile;

        public static string DataFolder =>
            Environment.GetEnvironmentVariable("FCM_DATA_DIR") is string dir && dir != ""
                ? dir
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FCMNotifications");

        static string FilePath => Path.Combine(DataFolder, "default.realm.json");

        public static Realm GetInstance()
        {
            lock (gate)
            {
                if (loadedFile != FilePath) Load();
            }
            return new Realm();
        }

        static void Load()
        {
            loadedFile = FilePath;
            objects = new Dictionary<Type, List<RealmObject>>();
            if (!File.Exists(loadedFile)) return;
            var types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .Where(t => typeof(RealmObject).IsAssignableFrom(t)).ToDictionary(t => t.FullName);
            foreach (var entry in JObject.Parse(File.ReadAllText(loadedFile)).Properties())
            {
                if (!types.TryGetValue(entry.Name, out var type)) continue;
                objects[type] = entry.Value.Select(o => (RealmObject)o.ToObject(type)).ToList();
            }
        }

        static void Save()
        {
            var root = new JObject();
            foreach (var pair in objects)
            {
                var properties = pair.Key.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite);
                root[pair.Key.FullName] = new JArray(pair.Value.Select(o => new JObject(properties.Select(p => new JProperty(p.Name, p.GetValue(o) == null ? null : JToken.FromObject(p.GetValue(o)))))));
            }
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(loadedFile, root.ToString(Formatting.Indented));
        }

        static List<RealmObject> ListOf(Type type)
        {
            if (!objects.TryGetValue(type, out var list)) objects[type] = list = new List<RealmObject>();
            return list;
        }

        public IQueryable<T> All<T>() where T : RealmObject
        {
            // Returns a copy made now, which later changes do not update, unlike Realm's live
            // results.
            lock (gate) return ListOf(typeof(T)).Cast<T>().ToList().AsQueryable();
        }

        public void Write(Action action)
        {
            lock (gate)
            {
                action();
                Save();
            }
        }

        /// <summary>
        /// update is ignored and no Write is needed here; Realm throws when adding outside a write
        /// transaction, or on a duplicate primary key without update.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            lock (gate)
            {
                var list = ListOf(obj.GetType());
                if (!list.Contains(obj)) list.Add(obj);
            }
            return obj;
        }

        public void Remove(RealmObject obj)
        {
            // Needs no Write here, unlike Realm, which throws outside a write transaction.
            lock (gate) ListOf(obj.GetType()).Remove(obj);
        }

        public void RemoveAll<T>() where T : RealmObject
        {
            lock (gate) ListOf(typeof(T)).Clear();
        }
    }
}
