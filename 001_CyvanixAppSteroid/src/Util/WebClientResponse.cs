using System.Net;

namespace Cyvanix.AppSteroid.Util
{
    /// <summary>
    /// Success for a 2xx answer; ProtocolError when the server answered with an error status, whose
    /// body is then in Text; any other status when no answer came, with the reason in Text.
    /// </summary>
    public class WebClientResponse
    {
        public WebExceptionStatus Status { get; set; }

        public int StatusCode { get; set; }

        public string Text { get; set; }
    }
}
