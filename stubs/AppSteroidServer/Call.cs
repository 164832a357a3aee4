// Stand-in for the AppSteroid REST server: one request as a path's answer reads it (path arguments,
// query, JSON body, the caller's app and session).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Web;

namespace AppSteroidServer
{
    public class Call
    {
        readonly Dictionary<string, string> args;
        readonly System.Collections.Specialized.NameValueCollection query;
        readonly HttpRequestMessage request;

        public Call(Server server, HttpRequestMessage request, Dictionary<string, string> args, string body)
        {
            Server = server;
            this.request = request;
            this.args = new Dictionary<string, string>(args);
            query = HttpUtility.ParseQueryString(request.RequestUri.Query);
            Body = string.IsNullOrEmpty(body) ? new JsonObject() : JsonNode.Parse(body) as JsonObject ?? new JsonObject();
        }

        public Server Server { get; private set; }

        /// <summary>The JSON body of a POST or PUT, empty otherwise.</summary>
        public JsonObject Body { get; private set; }

        /// <summary>A {name} segment of the path.</summary>
        public string Arg(string name)
        {
            return args[name];
        }

        /// <summary>A query parameter, null when absent.</summary>
        public string Query(string name)
        {
            return query[name];
        }

        public int QueryInt(string name, int absent)
        {
            int value;
            return int.TryParse(query[name], out value) ? value : absent;
        }

        public string Header(string name)
        {
            IEnumerable<string> values;
            return request.Headers.TryGetValues(name, out values) ? values.FirstOrDefault() : null;
        }

        /// <summary>The caller's app, from the X-Cyvanix-Application-Id header.</summary>
        public string AppId
        {
            get { return Header("X-Cyvanix-Application-Id"); }
        }

        /// <summary>A string of the body; a missing one answers 400.</summary>
        public string Str(string name)
        {
            JsonNode node = Body[name];
            if (node == null)
            {
                throw new ServerError(400, "Missing " + name);
            }
            return node.ToString();
        }

        /// <summary>A number of the body; a missing one answers 400.</summary>
        public long Num(string name)
        {
            long value;
            if (!long.TryParse(Str(name), out value))
            {
                throw new ServerError(400, name + " is not a number");
            }
            return value;
        }

        /// <summary>
        /// The user whose session token (X-Cyvanix-Session-Token) the request carries; without a
        /// valid, unexpired one the request answers 401.
        /// </summary>
        public UserRecord User
        {
            get
            {
                Session session;
                string token = Header("X-Cyvanix-Session-Token");
                if (token == null || !Server.Sessions.TryGetValue(token, out session) || session.ExpiresAt <= DateTime.UtcNow)
                {
                    throw new ServerError(401, "Invalid or expired session token");
                }
                return Server.Users[session.UserId];
            }
        }
    }
}
