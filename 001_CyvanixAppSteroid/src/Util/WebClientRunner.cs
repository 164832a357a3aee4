using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace Cyvanix.AppSteroid.Util
{
    /// <summary>
    /// Sends the SDK's HTTP requests off the main thread and hands each response to its callback in
    /// a later frame, on the main thread, from the Update of a hidden object.
    /// </summary>
    public class WebClientRunner : MonoBehaviour
    {
        static HttpMessageHandler handler;
        static HttpClient client;
        static WebClientRunner instance;
        static readonly ConcurrentQueue<Action> completed = new ConcurrentQueue<Action>();

        /// <summary>
        /// The handler every request goes through: an HttpClientHandler unless set to another.
        /// </summary>
        public static HttpMessageHandler Handler
        {
            get
            {
                if (handler == null)
                {
                    handler = new HttpClientHandler();
                }
                return handler;
            }
            set
            {
                handler = value;
                client = null;
            }
        }

        public static void Get(WebClientRequest request, Action<WebClientResponse> callback)
        {
            Send(HttpMethod.Get, request, callback);
        }

        public static void Post(WebClientRequest request, Action<WebClientResponse> callback)
        {
            Send(HttpMethod.Post, request, callback);
        }

        public static void Put(WebClientRequest request, Action<WebClientResponse> callback)
        {
            Send(HttpMethod.Put, request, callback);
        }

        public static void Delete(WebClientRequest request, Action<WebClientResponse> callback)
        {
            Send(HttpMethod.Delete, request, callback);
        }

        static void Send(HttpMethod method, WebClientRequest request, Action<WebClientResponse> callback)
        {
            if (instance == null)
            {
                GameObject container = new GameObject("WebClientRunner");
                container.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(container);
                instance = container.AddComponent<WebClientRunner>();
            }
            if (client == null)
            {
                client = new HttpClient(Handler, false);
            }

            WebClientResponse response = new WebClientResponse();
            HttpRequestMessage message;
            try
            {
                message = new HttpRequestMessage(method, request.Url);
            }
            catch (Exception e)
            {
                response.Status = WebExceptionStatus.NameResolutionFailure;
                response.Text = e.Message;
                completed.Enqueue(() => callback(response));
                return;
            }
            foreach (KeyValuePair<string, string> header in request.Headers)
            {
                message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            if (request.Body != null)
            {
                message.Content = new StringContent(request.Body, Encoding.UTF8, "application/json");
            }
            Run(client, message, response, callback);
        }

        static async void Run(HttpClient client, HttpRequestMessage message, WebClientResponse response, Action<WebClientResponse> callback)
        {
            try
            {
                using (HttpResponseMessage answer = await client.SendAsync(message).ConfigureAwait(false))
                {
                    response.StatusCode = (int)answer.StatusCode;
                    response.Text = await answer.Content.ReadAsStringAsync().ConfigureAwait(false);
                    response.Status = answer.IsSuccessStatusCode ? WebExceptionStatus.Success : WebExceptionStatus.ProtocolError;
                }
            }
            catch (TaskCanceledException e)
            {
                response.Status = WebExceptionStatus.Timeout;
                response.Text = e.Message;
            }
            catch (Exception e)
            {
                response.Status = WebExceptionStatus.ConnectFailure;
                response.Text = e.Message;
            }
            finally
            {
                message.Dispose();
            }
            completed.Enqueue(() => callback(response));
        }

        void Update()
        {
            Action action;
            while (completed.TryDequeue(out action))
            {
                action();
            }
        }
    }
}
