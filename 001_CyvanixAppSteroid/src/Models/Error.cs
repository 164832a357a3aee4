using System;
using System.Collections;
using System.Net;
using Cyvanix.AppSteroid.Util;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// What went wrong with a call: a body that could not be read, no login, no answer from the
    /// network, or an error the server answered with ({"error": {"code": ..., "message": ...}}).
    /// </summary>
    public class Error
    {
        public enum ErrorCode
        {
            InvalidJson,
            NotLogIn,
            NetworkError,
            ServerError
        }

        public ErrorCode Code { get; protected set; }

        /// <summary>
        /// The HTTP status the server answered with, 0 when none.
        /// </summary>
        public int StatusCode { get; protected set; }

        public string Message { get; protected set; }

        public Exception Exception { get; protected set; }

        public Error(ErrorCode code)
        {
            Code = code;
            Message = code.ToString();
        }

        public Error(ErrorCode code, Exception exception)
        {
            Code = code;
            Exception = exception;
            Message = exception.Message;
        }

        /// <summary>
        /// A failed response: the server's own error when it answered with one, otherwise the reason
        /// no answer came.
        /// </summary>
        public Error(WebClientResponse response)
        {
            StatusCode = response.StatusCode;
            if (response.Status == WebExceptionStatus.ProtocolError)
            {
                Error error = ParseJson(response.Text);
                Code = error.Code;
                Message = error.Message;
                Exception = error.Exception;
            }
            else
            {
                Code = ErrorCode.NetworkError;
                Message = response.Status + ": " + response.Text;
            }
        }

        public static Error ParseJson(string json)
        {
            try
            {
                IDictionary dict = (IDictionary)((IDictionary)Json.Deserialize(json))["error"];
                Error error = new Error(ErrorCode.ServerError);
                if (dict.Contains("code"))
                {
                    error.StatusCode = Convert.ToInt32(dict["code"]);
                }
                if (dict.Contains("message"))
                {
                    error.Message = (string)dict["message"];
                }
                return error;
            }
            catch (Exception e)
            {
                return new Error(ErrorCode.InvalidJson, e);
            }
        }

        public override string ToString()
        {
            return "Error " + Code + (StatusCode != 0 ? " (" + StatusCode + ")" : string.Empty) + ": " + Message;
        }
    }
}
