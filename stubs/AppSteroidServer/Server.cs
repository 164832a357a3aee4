// Stand-in for the AppSteroid REST server (a remote service): an HttpMessageHandler that answers the
// SDK's requests from state kept in memory. No socket and no address: whatever host a URL names, the
// method and path choose the answer. Errors answer {"error": {"code": status, "message": text}}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace AppSteroidServer
{
    public partial class Server : HttpMessageHandler
    {
        class Path
        {
            public string Method;
            public string[] Segments;
            public Func<Call, object> Answer;
        }

        readonly List<Path> paths = new List<Path>();

        /// <summary>Every request answered, as "GET /path?query", in order.</summary>
        public readonly List<string> Log = new List<string>();

        public Server()
        {
            AddCorePaths();
            AddLeaderboardPaths();
            AddMatchMakingPaths();
            AddMessagingPaths();
        }

        // The paths of the other services, each written in a file of its own (issues 11, 12, 13).
        partial void AddLeaderboardPaths();
        partial void AddMatchMakingPaths();
        partial void AddMessagingPaths();

        /// <summary>
        /// Answers a method and path such as "/apps/{appId}/videos": a {name} segment matches any one
        /// segment, read back with call.Arg("name"). The answer is serialized as JSON.
        /// </summary>
        public void Add(string method, string path, Func<Call, object> answer)
        {
            paths.Add(new Path { Method = method, Segments = path.Trim('/').Split('/'), Answer = answer });
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            int status = 200;
            string body;
            lock (this)
            {
                Log.Add(request.Method + " " + request.RequestUri.PathAndQuery);
                try
                {
                    string[] segments = request.RequestUri.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                    Path path = null;
                    Dictionary<string, string> args = new Dictionary<string, string>();
                    foreach (Path candidate in paths)
                    {
                        args.Clear();
                        if (candidate.Method == request.Method.Method && Match(candidate.Segments, segments, args))
                        {
                            path = candidate;
                            break;
                        }
                    }
                    if (path == null)
                    {
                        throw new ServerError(404, "No such path: " + request.Method + " " + request.RequestUri.AbsolutePath);
                    }
                    string text = request.Content == null ? null : request.Content.ReadAsStringAsync().Result;
                    body = JsonSerializer.Serialize(path.Answer(new Call(this, request, args, text)));
                }
                catch (ServerError e)
                {
                    status = e.Status;
                    body = JsonSerializer.Serialize(new { error = new { code = e.Status, message = e.Message } });
                }
            }
            return Task.FromResult(new HttpResponseMessage((HttpStatusCode)status)
            {
                RequestMessage = request,
                Content = new StringContent(body, Encoding.UTF8, "application/json")
            });
        }

        static bool Match(string[] pattern, string[] segments, Dictionary<string, string> args)
        {
            if (pattern.Length != segments.Length)
            {
                return false;
            }
            for (int i = 0; i < pattern.Length; i++)
            {
                if (pattern[i].StartsWith("{"))
                {
                    args[pattern[i].Trim('{', '}')] = segments[i];
                }
                else if (pattern[i] != segments[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// One page of a list, with its meta: page and per_page from the query (1 and defaultPerPage
        /// when absent), or only count when the path takes a count.
        /// </summary>
        public static Dictionary<string, object> Page<T>(Call call, IEnumerable<T> items, string key, Func<T, object> json, int defaultPerPage = 20)
        {
            List<T> all = items.ToList();
            int page = call.QueryInt("page", 1);
            int perPage = call.QueryInt("per_page", call.QueryInt("count", defaultPerPage));
            return new Dictionary<string, object>
            {
                ["meta"] = new { current_page = page, per_page = perPage, total_count = all.Count },
                [key] = all.Skip((page - 1) * perPage).Take(perPage).Select(json).ToList()
            };
        }

        int nextId;

        /// <summary>A fresh id for a new record: prefix and a number.</summary>
        public string NewId(string prefix)
        {
            return prefix + (++nextId);
        }
    }

    /// <summary>An error answer: the HTTP status and its message.</summary>
    public class ServerError : Exception
    {
        public readonly int Status;

        public ServerError(int status, string message) : base(message)
        {
            Status = status;
        }
    }
}
