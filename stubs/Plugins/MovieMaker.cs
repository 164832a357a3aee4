// Stand-in for the native screen-recorder plug-in (MovieMaker): a device service, not rebuilt. It
// "records" by counting the player loop's frames and time while recording, stops by itself at the
// maximum length, and then writes a file for the recording (a text placeholder holding its length,
// frame count and whether audio was on) under the state folder, copied to "CameraRoll" when asked.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public class MovieMaker : MonoBehaviour
{
    static bool initialized;
    static bool withAudio;
    static MovieMaker recorder;

    string path;
    float maxSeconds;
    bool copyToCameraRoll;
    Action<string> finished;
    float seconds;
    int frames;

    public static bool Init(bool withAudio)
    {
        MovieMaker.withAudio = withAudio;
        initialized = true;
        return true;
    }

    /// <summary>Drops a recording under way, without a file, and makes the recorder ready again.</summary>
    public static void Reinit()
    {
        if (recorder != null)
        {
            Destroy(recorder.gameObject);
            recorder = null;
        }
        initialized = true;
    }

    /// <summary>False when not initialized or already recording; finished gets the file's path.</summary>
    public static bool StartRecording(float maxSeconds, bool copyToCameraRoll, Action<string> finished)
    {
        if (!initialized || recorder != null)
        {
            return false;
        }
        GameObject container = new GameObject("MovieMaker");
        container.hideFlags = HideFlags.HideAndDontSave;
        DontDestroyOnLoad(container);
        recorder = container.AddComponent<MovieMaker>();
        recorder.path = Path.Combine(Application.persistentDataPath, "Movies", "recording-" + DateTime.UtcNow.Ticks + ".mp4");
        recorder.maxSeconds = maxSeconds;
        recorder.copyToCameraRoll = copyToCameraRoll;
        recorder.finished = finished;
        return true;
    }

    public static void StopRecording()
    {
        if (recorder != null)
        {
            recorder.Finish();
        }
    }

    void Update()
    {
        if (recorder != this)
        {
            return;
        }
        seconds = Mathf.Min(seconds + Time.deltaTime, maxSeconds);
        frames++;
        if (seconds >= maxSeconds)
        {
            Finish();
        }
    }

    void Finish()
    {
        recorder = null;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, string.Format(CultureInfo.InvariantCulture, "seconds={0:0.###}\nframes={1}\naudio={2}\n", seconds, frames, withAudio));
        if (copyToCameraRoll)
        {
            string cameraRoll = Path.Combine(Application.persistentDataPath, "CameraRoll");
            Directory.CreateDirectory(cameraRoll);
            File.Copy(path, Path.Combine(cameraRoll, Path.GetFileName(path)), true);
        }
        Destroy(gameObject);
        finished(path);
    }
}
