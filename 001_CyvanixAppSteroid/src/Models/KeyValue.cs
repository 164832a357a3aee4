using System;
using System.Collections;
using System.Globalization;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// One entry of the key-value storage: the value (a JSON value: string, number, bool, list or
    /// dictionary) and when it was last set.
    /// </summary>
    public class KeyValue
    {
        public string Key { get; protected set; }
        public object Value { get; protected set; }
        public DateTime UpdatedAt { get; protected set; }

        public KeyValue(string key, object value, DateTime updatedAt)
        {
            Key = key;
            Value = value;
            UpdatedAt = updatedAt;
        }

        public static KeyValue ParseKeyValueDict(IDictionary dict, out Error error)
        {
            try
            {
                DateTime updatedAt = DateTime.Parse((string)dict["updated_at"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                error = null;
                return new KeyValue((string)dict["key"], dict["value"], updatedAt.ToUniversalTime());
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
        }
    }
}
