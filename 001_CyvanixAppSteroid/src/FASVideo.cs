using System;

namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// The SDK's wrapper over the native recorder (MovieMaker): whether a recording is under way,
    /// its start and stop, and the video the sharing GUI shows.
    /// </summary>
    public class FASVideo
    {
        public static bool isRecording = false;

        static Action<string> stopCallback;

        /// <summary>
        /// The video file the VideoSharingGUI shows.
        /// </summary>
        public static string SharingGuiVideoFilePath { get; protected set; }

        /// <summary>
        /// False when already recording or the recorder did not start. onFile gets the file once the recording ends, by
        /// StopRecording or at maxSeconds.
        /// </summary>
        public static bool StartRecording(bool copyToCameraRoll, float maxSeconds, Action<string> onFile)
        {
            if (isRecording)
            {
                return false;
            }
            isRecording = MovieMaker.StartRecording(maxSeconds, copyToCameraRoll, (string videoFileName) =>
            {
                isRecording = false;
                onFile(videoFileName);
                Action<string> onStopped = stopCallback;
                stopCallback = null;
                if (onStopped != null)
                {
                    onStopped(videoFileName);
                }
            });
            return isRecording;
        }

        public static void StopRecording(Action<string> onFile)
        {
            stopCallback = onFile;
            MovieMaker.StopRecording();
        }

        public static void SetSharingGuiVideoFilePath(string path)
        {
            SharingGuiVideoFilePath = path;
        }
    }
}
