/*
 * Fetches advertisement lists of apps, forum threads, videos and leaderboard events over HTTPS and
 * hands the results to a caller's callback. Each method follows one path. If the client's access
 * token is invalid, it calls UserService.ReLogIn first and re-invokes itself on success; on
 * failure the callback gets an empty list, null meta and a NotLogIn error. With a valid token it
 * builds a GET request carrying the accept, session-token, application-id and SDK-version headers,
 * runs it through WebClientRunner, and passes the response text to the matching model's list
 * parser. A transport failure gives an empty list, null meta and an Error built from the response.
 */
using System;
using System.Collections.Generic;

using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Util;

namespace Cyvanix.AppSteroid.Services
{
	public class AdvertisementService
	{
		/// <summary>
		/// This is the shared client: it supplies the access token that gates every call and the
		/// UserService used for re-login.
		/// </summary>
		protected FASClient client;
		
		public AdvertisementService (FASClient client)
		{
			this.client = client;
		}

		/// <summary>
		/// A count of 10 adds no query string, while any other count is sent explicitly. For
		/// example, count 10 requests "/advertisement/apps" and count 5 requests
		/// "/advertisement/apps?count=5".
		/// </summary>
		public void GetAppList(uint count, Action<IList<App>, ListMeta, Error> callback)
		{
			if (!this.client.AccessToken.IsValid()) {
				// The retry runs only after login succeeds, so the request built on re-entry reads
				// the refreshed token.
				this.client.UserService.ReLogIn((Error loginError) => {
					if (loginError == null)
					{
						this.GetAppList(count, callback); 
					}
					else
					{
						callback(new List<App>(), null, new Error(Error.ErrorCode.NotLogIn));
					}
				});
			}
			else
			{
				Error error = null;
				ListMeta meta = null;
				
				WebClientRequest request = new WebClientRequest ();
    			request.Headers.Add (FAS.RequestHeaderFieldAccept, FAS.HeaderAcceptMediaType);
				request.Headers.Add (FAS.HeaderSessionToken, this.client.AccessToken.Token);
				request.Headers.Add (FAS.HeaderApplicationId, FASConfig.Instance.appId);
				request.Headers.Add (FAS.HeaderSDKVersion, FAS.PlatformAndroid + "/" + FAS.Version);
				request.Url = FAS.SchemeHttps + "://" + FAS.Host + "/advertisement/apps" + (count == 10 ? string.Empty : "?count=" + count.ToString());
				
				WebClientRunner.Get (request, (WebClientResponse response) => {
					if (response.Status == System.Net.WebExceptionStatus.Success)
					{
						IList<App> addApps = null;
						// The parser's bool result is ignored, so the callback receives whatever
						// list and error the parser left. Callers should test the error rather
						// than the list length.
						App.ParseJsonAddAppList(response.Text, out addApps, out meta, out error);
						callback (addApps, meta, error);
					}
					else
					{
						error = new Error(response);
						callback(new List<App>(), null, error);
						
					}
				});
			}
		}

		/// <summary>
		/// Unlike the app and video lists, count is always sent here: count 10 gives
		/// "/advertisement/forum/threads?count=10".
		/// </summary>
		public void GetThreadList(uint count, Action<IList<Thread>, ListMeta, Error> callback)
		{
			if (!this.client.AccessToken.IsValid()) {
				this.client.UserService.ReLogIn((Error loginError) => {
					if (loginError == null)
					{
						this.GetThreadList(count, callback); 
					}
					else
					{
						callback(new List<Thread>(), null, new Error(Error.ErrorCode.NotLogIn));
					}
				});
			}
			else
			{
				Error error = null;
				ListMeta meta = null;
				
				WebClientRequest request = new WebClientRequest ();
    			request.Headers.Add (FAS.RequestHeaderFieldAccept, FAS.HeaderAcceptMediaType);
				request.Headers.Add (FAS.HeaderSessionToken, this.client.AccessToken.Token);
				request.Headers.Add (FAS.HeaderApplicationId, FASConfig.Instance.appId);
				request.Headers.Add (FAS.HeaderSDKVersion, FAS.PlatformAndroid + "/" + FAS.Version);
				request.Url = FAS.SchemeHttps + "://" + FAS.Host + "/advertisement/forum/threads?count=" + count.ToString();
				
				WebClientRunner.Get (request, (WebClientResponse response) => {
					if (response.Status == System.Net.WebExceptionStatus.Success)
					{
						IList<Thread> threads = null;
						Thread.ParseJsonThreadList(response.Text, out threads, out meta, out error);
						callback (threads, meta, error);
					}
					else
					{
						error = new Error(response);
						callback(new List<Thread>(), null, error);
						
					}
				});
			}
		}
		
		/// <summary>
		/// This uses the same rule as GetAppList: count 10 omits the parameter, and any other value
		/// adds "?count=N".
		/// </summary>
		public void GetVideoList(uint count, Action<IList<Video>, ListMeta, Error> callback)
		{
			if (!this.client.AccessToken.IsValid()) {
				this.client.UserService.ReLogIn((Error loginError) => {
					if (loginError == null)
					{
						this.GetVideoList(count, callback); 
					}
					else
					{
						callback(new List<Video>(), null, new Error(Error.ErrorCode.NotLogIn));
					}
				});
			}
			else
			{
				Error error = null;
				ListMeta meta = null;
				
				WebClientRequest request = new WebClientRequest ();
    			request.Headers.Add (FAS.RequestHeaderFieldAccept, FAS.HeaderAcceptMediaType);
				request.Headers.Add (FAS.HeaderSessionToken, this.client.AccessToken.Token);
				request.Headers.Add (FAS.HeaderApplicationId, FASConfig.Instance.appId);
				request.Headers.Add (FAS.HeaderSDKVersion, FAS.PlatformAndroid + "/" + FAS.Version);
				request.Url = FAS.SchemeHttps + "://" + FAS.Host + "/advertisement/videos" + (count == 10 ? string.Empty : "?count=" + count.ToString());
				
				WebClientRunner.Get (request, (WebClientResponse response) => {
					if (response.Status == System.Net.WebExceptionStatus.Success)
					{
						IList<Video> videos = null;
						Video.ParseJsonVideoList(response.Text, out videos, out meta, out error);
						callback (videos, meta, error);
					}
					else
					{
						error = new Error(response);
						callback(new List<Video>(), null, error);
						
					}
				});
			}
		}

		/// <summary>
		/// count is nullable. Null omits the parameter so the server chooses the size, and a value
		/// such as 3 gives "/advertisement/leaderboard/events?count=3".
		/// </summary>
		public void GetEventList(uint? count, Action<IList<GameEvent>, ListMeta, Error> callback)
		{
			if (!this.client.AccessToken.IsValid()) {
				this.client.UserService.ReLogIn((Error loginError) => {
					if (loginError == null)
					{
						this.GetEventList(count, callback); 
					}
					else
					{
						callback(new List<GameEvent>(), null, new Error(Error.ErrorCode.NotLogIn));
					}
				});
			}
			else
			{
				Error error = null;
				ListMeta meta = null;
				
				WebClientRequest request = new WebClientRequest ();
    			request.Headers.Add (FAS.RequestHeaderFieldAccept, FAS.HeaderAcceptMediaType);
				request.Headers.Add (FAS.HeaderSessionToken, this.client.AccessToken.Token);
				request.Headers.Add (FAS.HeaderApplicationId, FASConfig.Instance.appId);
				request.Headers.Add (FAS.HeaderSDKVersion, FAS.PlatformAndroid + "/" + FAS.Version);
				request.Url = FAS.SchemeHttps + "://" + FAS.Host + "/advertisement/leaderboard/events" + ((count.HasValue == false) ? string.Empty : "?count=" + count.ToString());
				
				WebClientRunner.Get (request, (WebClientResponse response) => {
					// The failure case returns early, so the parse below runs only for a
					// successful transport status.
					if (response.Status != System.Net.WebExceptionStatus.Success)
					{
						error = new Error(response);
						callback(new List<GameEvent>(), null, error);
						
						return;
					}

					IList<GameEvent> events = null;
					GameEvent.ParseJsonEventList(response.Text, out events, out meta, out error);
					callback (events, meta, error);
				});
			}
		}
	}
}
