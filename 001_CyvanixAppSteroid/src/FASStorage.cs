/*
 * Static pass-throughs to the key-value data storage service on FAS.Instance.Client. They
 * synchronize, list entries or keys, and set, get or remove the value stored under a key, each
 * reporting through its callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Models;

namespace Cyvanix.AppSteroid 
{
	public class FASStorage 
	{
        public static void Synchronize(Action<Error> callback)
		{
			FAS.Instance.Client.KeyValueDataStorageService.Synchronize (callback);
		}

		public static void GetAllKeyValueData(Action<List<KeyValue>, Error> callback)
		{
			FAS.Instance.Client.KeyValueDataStorageService.GetAllKeyValueData (callback);
		}
			
	    /// <summary>
	    /// Lists only the entries that the service matches to the prefix.
	    /// </summary>
	    public static void GetAllKeyValueData(string prefix, Action<List<KeyValue>, Error> callback)
        {
			FAS.Instance.Client.KeyValueDataStorageService.GetAllKeyValueData (prefix, callback);
        }

		public static void GetAllKeys(Action<List<string>, Error> callback)
		{
			FAS.Instance.Client.KeyValueDataStorageService.GetAllKeys (callback);
		}

        /// <summary>
        /// The value comes before the key in this signature, and the callback receives a list of
        /// KeyValue rather than the single stored value.
        /// </summary>
        public static void SetObjectForKey(object value, string key, Action<List<KeyValue>, Error> callback)
        {
			FAS.Instance.Client.KeyValueDataStorageService.SetObjectForKey (value, key, callback);
        }

        public static void GetObjectForKey(string key, Action<object, Error> callback)
        {
			FAS.Instance.Client.KeyValueDataStorageService.GetObjectForKey (key, callback);
        }

        public static void RemoveObjectForKey(string key, Action<Error> callback)
        {
			FAS.Instance.Client.KeyValueDataStorageService.RemoveObjectForKey (key, callback);
        }
	}
}
