/*
 * Fetches data for a single app by id: the app itself, plus paged lists of its forum threads,
 * videos and leaderboard events. Results are delivered through callbacks. Each method first checks
 * the client's access token; when it is invalid, the method calls UserService.ReLogIn and
 * re-invokes itself with the same arguments on success, or calls back with a NotLogIn error on
 * failure. With a valid token it sends a GET request with the standard headers and appId placed in
 * the path, then parses the response text with the matching model parser. Transport failures
 * produce an Error from the response, together with an empty list or a null app.
 */
using System;
using System.Collections.Generic;

using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Util;
using UnityEngine;

namespace Cyvanix.AppSteroid.Services
{
	public class AppsService
	{
		/// <summary>
		/// This is the shared client whose access token gates every request and whose UserService
		/// performs re-login.
		/// </summary>
		protected FASClient client;
		
		public AppsService (FASClient client)
		{
			this.client = client;
		}

		/// <summary>
		/// On success the callback gets the app and a null error. If the server body carries
		/// "error", App.ParseJson returns a null app with that error. A transport failure gives a
		/// null app and an Error built from the response.
		/// </summary>
		public void GetApp(string appId, Action<App, Error> callback)
		{
			if (!this.client.AccessToken.IsValid()) {
				this.client.UserService.ReLogIn((Error loginError) => {
					if (loginError == null)
					{
						this.GetApp(appId, callback); 
					}
					else
					{
						callback(null, new Error(Error.ErrorCode.NotLogIn));
					}
				});
			}
			else
			{
				Error error = null;
				
				WebClientRequest request = new WebClientRequest ();
				request.Headers.Add (FAS.RequestHeaderFieldAccept, FAS.HeaderAcceptMediaType);
				request.Headers.Add (FAS.HeaderSessionToken, this.client.AccessToken.Token);
				request.Headers.Add (FAS.HeaderApplicationId, FASConfig.Instance.appId);
				request.Headers.Add (FAS.HeaderSDKVersion, FAS.PlatformAndroid + "/" + FAS.Version);
				// The appId goes straight into the path, so "abc" requests "/apps/abc".
				request.Url = FAS.SchemeHttps + "://" + FAS.Host + "/apps/" + appId;
				
				WebClientRunner.Get (request, (WebClientResponse response) => {
					if (response.Status == System.Net.WebExceptionStatus.Success)
					{
						App app = App.ParseJson(response.Text, out error);
						callback (app, error);
					}
					else
					{
						error = new Error(response);
						callback(null, error);

					}
				});
			}
		}

		/// <summary>
		/// page is always sent, and per_page only when it has a value. For example, page 2 with a
		/// null perPage gives "/apps/{appId}/forum/threads?page=2", and perPage 20 adds
		/// "&amp;per_page=20".
		/// </summary>
		public void GetThreadList(uint page, uint? perPage, string appId, Action<IList<Thread>, ListMeta, Error> callback)
		{
			if (!this.client.AccessToken.IsValid()) {
				this.client.UserService.ReLogIn((Error loginError) => {
					if (loginError == null)
					{
						this.GetThreadList(page, perPage, appId, callback); 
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
				request.Url = FAS.SchemeHttps + "://" + FAS.Host + "/apps/" + appId + "/forum/threads?page=" + page.ToString() + ((perPage.HasValue) ? "&per_page=" + perPage.ToString() : string.Empty);
				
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
		/// This overload sends no search query; passing null makes the full overload skip the query
		/// parameter.
		/// </summary>
		public void GetVideoList(string appId, uint page, uint? perPage, Action<IList<Video>, ListMeta, Error> callback)
		{
			GetVideoList (appId, page, perPage, null, callback);
		}
		
		/// <summary>
		/// This works like the thread list, but also accepts an optional search query that filters
		/// the videos returned.
		/// </summary>
		public void GetVideoList(string appId, uint page, uint? perPage, string query, Action<IList<Video>, ListMeta, Error> callback)
		{
			if (!this.client.AccessToken.IsValid()) {
				this.client.UserService.ReLogIn((Error loginError) => {
					if (loginError == null)
					{
						this.GetVideoList(appId, page, perPage, query, callback); 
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
				// The query is escaped before it goes into the URL, so spaces or reserved
				// characters cannot split it into extra parameters.
				string query_encode_string = WWW.EscapeURL(query);
				// The query is appended only when it is non-empty. For example, page 1, a null
				// perPage and an empty query give "/apps/{appId}/videos?page=1".
				request.Url = FAS.SchemeHttps + "://" + FAS.Host + "/apps/" + appId + "/videos?page=" + page.ToString() + ((perPage.HasValue) ? "&per_page=" + perPage.ToString() : string.Empty) + ((!string.IsNullOrEmpty(query)) ? "&query=" + query_encode_string : string.Empty);
				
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
		/// This uses the same paging rules as GetThreadList, with the path
		/// "/apps/{appId}/leaderboard/events?page=N" and an optional "&amp;per_page=M".
		/// </summary>
		public void GetEventList(uint page, uint? perPage, string appId, Action<IList<GameEvent>, ListMeta, Error> callback)
		{
			if (!this.client.AccessToken.IsValid()) {
				this.client.UserService.ReLogIn((Error loginError) => {
					if (loginError == null)
					{
						this.GetEventList(page, perPage, appId, callback); 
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
				request.Url = FAS.SchemeHttps + "://" + FAS.Host + "/apps/" + appId + "/leaderboard/events?page=" + page.ToString() + ((perPage.HasValue) ? "&per_page=" + perPage.ToString() : string.Empty);
				
				WebClientRunner.Get (request, (WebClientResponse response) => {
					// A transport failure returns early with an empty list and null meta, so the
					// event parser runs only on a successful response.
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
