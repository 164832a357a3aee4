/*
 * Builds App models from the service's JSON. ParseJson handles one app object, and
 * ParseJsonAddAppList handles either a wrapper object with "meta" and "apps" or a bare array. Both
 * pass each app dictionary to ParseAddAppDict. Problems are reported through an out Error instead
 * of being thrown: any exception during parsing becomes an InvalidJson error, and the method
 * returns null or false. The protected setters mean an App's values are filled only from inside
 * this class or a subclass.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Cyvanix.AppSteroid.Util;

namespace Cyvanix.AppSteroid.Models
{
	public class App
	{
		public App()
		{
		}
		
		public string Id {
			get;
			protected set;
		}
		
		[System.Obsolete("Please use Title")]
		public string Name {
			get;
			protected set;
		}
		
		public string Title {
			get;
			protected set;
		}
		
		public string Description {
			get;
			protected set;
		}
		
		public string IconUrl {
			get;
			protected set;
		}
		
		public string StoreUrl {
			get;
			protected set;
		}
		
		public string BannerImageUrl {
			get;
			protected set;
		}

		public string AppShareText {
			get;
			protected set;
		}
		
		public string EventShareText {
			get;
			protected set;
		}
		
		public string VideoShareText {
			get;
			protected set;
		}

		public List<GameGenre> GameGenres {
			get;
			protected set;
		}
		
		public GameDeveloper GameDeveloper {
			get;
			protected set;
		}
		
		public static App ParseJson(string json, out Error error)
		{
			App app = null;

			try
			{
				IDictionary dict = (IDictionary) Json.Deserialize(json);	
				// An "error" entry marks an error body from the server, so the whole text is
				// parsed again as an Error instead of as an App.
				if (dict["error"] != null) {
					app = null;
					error = Error.ParseJson(json);
					return null;
				}
				
				app = App.ParseAddAppDict(dict, out error);
				if (error != null)
				{
					// The raw JSON is logged only when the configured log level is at or below
					// Error, so quieter settings suppress it.
					if(FASConfig.Instance.logLevel <= FAS.LogLevels.Error)
					{
						Debug.LogError(json);
					}
					return null;
				}
			}
			catch(Exception e) {
				error = new Error(Error.ErrorCode.InvalidJson, e);
				return null;
			}

			return app;
		}
		
		/// <summary>
		/// Each known key is copied only when present, so an absent key leaves its property null.
		/// Each value is cast to string, so a non-string value throws and comes back as an
		/// InvalidJson error with a null result.
		/// </summary>
		public static App ParseAddAppDict(IDictionary dict, out Error error)
		{
			App app = new App();
			try
			{
				if (dict.Contains("id"))
				{
					app.Id = (string)dict["id"];
				}
				if (dict.Contains("title"))
				{
					app.Title = (string)dict["title"];
				}
				if (dict.Contains("description"))
				{
					app.Description = (string)dict["description"];
				}
				if (dict.Contains("icon_url"))
				{
					app.IconUrl = (string)dict["icon_url"];
				}
				if (dict.Contains("store_url"))
				{
					app.StoreUrl = (string)dict["store_url"];
				}
				if (dict.Contains("banner_image_url"))
				{
					app.BannerImageUrl = (string)dict["banner_image_url"];
				}
				if (dict.Contains("app_share_text"))
				{
					app.AppShareText = (string)dict["app_share_text"];
				}
				if (dict.Contains("event_share_text"))
				{
					app.EventShareText = (string)dict["event_share_text"];
				}
				if (dict.Contains("video_share_text"))
				{
					app.VideoShareText = (string)dict["video_share_text"];
				}
				
				// The genre list is created before "genres" is looked up, so a parsed App with no
				// "genres" key has an empty, non-null list.
				app.GameGenres = new List<GameGenre>();
				if (dict.Contains("genres")) {
					IList genres = (IList)dict["genres"];
					foreach (IDictionary genreDict in genres) {
						GameGenre genre = GameGenre.ParseGenreDict(genreDict, out error);
						if (error == null) {
							app.GameGenres.Add(genre);
						}
						else {
							// A failed genre clears the genres parsed so far, and later genres in
							// the same list are not read.
							app.GameGenres.Clear();
							break;
						}
					}
				}
				
				// Without a "developer" key, GameDeveloper stays null.
				if (dict.Contains("developer")) {
					IDictionary gameDeveloperDict = (IDictionary)dict["developer"];
					app.GameDeveloper = Cyvanix.AppSteroid.Models.GameDeveloper.ParseGameDeveloperDict(gameDeveloperDict, out error);
				}
				
				error = null;
			}
			catch(Exception e) {
				error = new Error(Error.ErrorCode.InvalidJson, e);
				return null;
			}

			return app;
		}
		
		/// <summary>
		/// Returns true with every app parsed, or false with error set. The input may be an object,
		/// optionally carrying "meta" and "apps", or a bare array of app objects such as
		/// "[{...},{...}]", which takes the List&lt;&gt; branch.
		/// </summary>
		public static bool ParseJsonAddAppList (string json, out IList<App> addApps, out ListMeta meta, out Error error)
		{
			addApps = new List<App>();

			try
			{
				IDictionary dict = null;
				IList jsonAddApps = null;

				object deserialized = Json.Deserialize(json);

				meta = null;
				// GetGenericTypeDefinition throws when the deserialized value is not a generic
				// type, for example a bare string or number. A null result throws here too. Either
				// way the catch turns it into InvalidJson.
				Type targetType = deserialized.GetType().GetGenericTypeDefinition();
				if (targetType == typeof(Dictionary<,>))
				{
					dict = (IDictionary) deserialized;
					if (dict.Contains("meta"))
					{
						// A bad "meta" block aborts the list before any app is read.
						meta = ListMeta.ParseMetaDictionary((IDictionary)dict["meta"], out error);
						if (error != null)
						{
							return false;
						}
					}
					if (dict.Contains("apps"))
					{
						jsonAddApps = (IList)dict["apps"];	
					}
				} 
				else if (targetType == typeof(List<>))
				{
					jsonAddApps = (IList) deserialized;	
				}

				// When an object has no "apps" key, jsonAddApps is still null and this loop
				// throws, which is reported as InvalidJson.
				foreach (IDictionary add_app in jsonAddApps)
				{
					// A single item carrying "error" discards every app gathered so far and
					// reports the server error parsed from the full text.
					if (add_app["error"] != null) {
						addApps.Clear();
						error = Error.ParseJson(json);
						return false;
					}

					App app = App.ParseAddAppDict (add_app, out error);
					if (error != null)
					{
						addApps.Clear();
						return false;
					}

					addApps.Add(app);
				}
			}
			catch(Exception e) {
				// addApps is not cleared on this path, so it can hold apps that were added before
				// the exception.
				error = new Error(Error.ErrorCode.InvalidJson, e);
				meta = null;
				return false;
			}
			error = null;
			return true;
		}
		
	}
}
