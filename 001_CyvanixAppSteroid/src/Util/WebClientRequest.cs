using System.Collections.Generic;

namespace Cyvanix.AppSteroid.Util
{
    /// <summary>
    /// One HTTP request for WebClientRunner: the URL, the header fields and, for a POST or PUT, a
    /// JSON body.
    /// </summary>
    public class WebClientRequest
    {
        public WebClientRequest()
        {
            Headers = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Headers { get; protected set; }

        public string Url { get; set; }

        public string Body { get; set; }
    }
}
