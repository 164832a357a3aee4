/*
 * Parses shared gameplay videos, each with an id, a title and a video address, from a list reply
 * whose items sit under the "videos" key. ParseVideoDict turns one decoded object into a Video.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyvanix.AppSteroid.Models
{
    /// <summary>
    /// A gameplay video shared by a user of an app.
    /// </summary>
    public class Video
    {
        public string Id { get; protected set; }
        public string Title { get; protected set; }
        public string VideoUrl { get; protected set; }

        public static bool ParseJsonVideoList(string json, out IList<Video> videos, out ListMeta meta, out Error error)
        {
            return ListMeta.ParseJsonList<Video>(json, "videos", ParseVideoDict, out videos, out meta, out error);
        }

        /// <summary>
        /// Any of the three keys may be missing, and its property then stays null. If a key holds a
        /// value that is not a string, the cast throws and the method returns null with an
        /// InvalidJson error wrapping the exception.
        /// </summary>
        public static Video ParseVideoDict(IDictionary dict, out Error error)
        {
            Video video = new Video();
            try
            {
                if (dict.Contains("id"))
                {
                    video.Id = (string)dict["id"];
                }
                if (dict.Contains("title"))
                {
                    video.Title = (string)dict["title"];
                }
                if (dict.Contains("video_url"))
                {
                    video.VideoUrl = (string)dict["video_url"];
                }
                error = null;
            }
            catch (Exception e)
            {
                error = new Error(Error.ErrorCode.InvalidJson, e);
                return null;
            }
            return video;
        }
    }
}
