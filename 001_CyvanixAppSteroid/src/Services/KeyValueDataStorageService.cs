using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Util;
using UnityEngine;

namespace Cyvanix.AppSteroid.Services
{
    /// <summary>
    /// The user's key-value storage: a local store in the state folder that the reads answer from
    /// and the writes change at once, synchronized with the server's copy. Each entry keeps when it
    /// was set, whether it was removed, and whether the server has it yet; the later change of a key
    /// wins on the server.
    /// </summary>
    public class KeyValueDataStorageService
    {
        protected FASClient client;

        public KeyValueDataStorageService(FASClient client)
        {
            this.client = client;
        }

        static string LocalDBPath
        {
            get { return Path.Combine(Application.persistentDataPath, "FASKeyValueDB.json"); }
        }

        public static void DeleteLocalDB()
        {
            if (File.Exists(LocalDBPath))
            {
                File.Delete(LocalDBPath);
            }
        }

        static Dictionary<string, object> LoadLocalDB()
        {
            Dictionary<string, object> db = null;
            if (File.Exists(LocalDBPath))
            {
                db = Json.Deserialize(File.ReadAllText(LocalDBPath)) as Dictionary<string, object>;
            }
            return db ?? new Dictionary<string, object>();
        }

        static void SaveLocalDB(Dictionary<string, object> db)
        {
            File.WriteAllText(LocalDBPath, Json.Serialize(db));
        }

        static Dictionary<string, object> Entry(string key, object value, DateTime updatedAt, bool deleted, bool synchronized)
        {
            return new Dictionary<string, object>
            {
                { "key", key },
                { "value", value },
                { "updated_at", updatedAt.ToString("o", CultureInfo.InvariantCulture) },
                { "deleted", deleted },
                { "synchronized", synchronized }
            };
        }

        /// <summary>
        /// Sends the local changes the server does not have yet and takes the server's entries as
        /// the local store; a change made while the answer was on its way is kept for the next time.
        /// </summary>
        public void Synchronize(Action<Error> callback)
        {
            List<IDictionary> changes = LoadLocalDB().Values.Cast<IDictionary>().Where(entry => !(bool)entry["synchronized"]).ToList();
            Dictionary<string, object> body = new Dictionary<string, object> { { "key_values", changes.Cast<object>().ToList() } };
            ServiceCall.Send(client, WebClientRunner.Post, "/storage/synchronize", body, (string text) =>
            {
                IList<KeyValue> keyValues;
                ListMeta meta;
                Error error;
                ListMeta.ParseJsonList<KeyValue>(text, "key_values", KeyValue.ParseKeyValueDict, out keyValues, out meta, out error);
                if (error != null)
                {
                    callback(error);
                    return;
                }
                Dictionary<string, object> db = new Dictionary<string, object>();
                foreach (KeyValue keyValue in keyValues)
                {
                    db[keyValue.Key] = Entry(keyValue.Key, keyValue.Value, keyValue.UpdatedAt, false, true);
                }
                foreach (IDictionary entry in LoadLocalDB().Values)
                {
                    if (!(bool)entry["synchronized"] && !changes.Any(sent => (string)sent["key"] == (string)entry["key"] && (string)sent["updated_at"] == (string)entry["updated_at"]))
                    {
                        db[(string)entry["key"]] = entry;
                    }
                }
                SaveLocalDB(db);
                callback(null);
            }, callback);
        }

        public void GetAllKeyValueData(Action<List<KeyValue>, Error> callback)
        {
            GetAllKeyValueData(string.Empty, callback);
        }

        public void GetAllKeyValueData(string prefix, Action<List<KeyValue>, Error> callback)
        {
            callback(KeyValues(prefix), null);
        }

        public void GetAllKeys(Action<List<string>, Error> callback)
        {
            callback(KeyValues(string.Empty).Select(keyValue => keyValue.Key).ToList(), null);
        }

        /// <summary>
        /// Stores the value locally, then synchronizes; the callback gets all the entries after it.
        /// </summary>
        public void SetObjectForKey(object value, string key, Action<List<KeyValue>, Error> callback)
        {
            Change(key, value, false, (Error error) => callback(KeyValues(string.Empty), error));
        }

        /// <summary>
        /// The value from the local store, null when the key has none.
        /// </summary>
        public void GetObjectForKey(string key, Action<object, Error> callback)
        {
            KeyValue keyValue = KeyValues(string.Empty).FirstOrDefault(entry => entry.Key == key);
            callback(keyValue == null ? null : keyValue.Value, null);
        }

        public void RemoveObjectForKey(string key, Action<Error> callback)
        {
            Change(key, null, true, callback);
        }

        void Change(string key, object value, bool deleted, Action<Error> callback)
        {
            Dictionary<string, object> db = LoadLocalDB();
            db[key] = Entry(key, value, DateTime.UtcNow, deleted, false);
            SaveLocalDB(db);
            Synchronize(callback);
        }

        static List<KeyValue> KeyValues(string prefix)
        {
            List<KeyValue> keyValues = new List<KeyValue>();
            foreach (IDictionary entry in LoadLocalDB().Values)
            {
                Error error;
                if (!(bool)entry["deleted"] && ((string)entry["key"]).StartsWith(prefix, StringComparison.Ordinal))
                {
                    keyValues.Add(KeyValue.ParseKeyValueDict(entry, out error));
                }
            }
            return keyValues.OrderBy(keyValue => keyValue.Key, StringComparer.Ordinal).ToList();
        }
    }
}
