// Stand-in for the InMobi Unity plug-in (Android): the ad service is not rebuilt. No ad service, so an
// interstitial fails on the next frame with NO_FILL unless a test sets it to load (LoadError null); shown, it is
// dismissed on the next frame, or the user leaves the app through it when the host says so. Nothing is paid. The
// events come on frames through the plug-in's InMobiAndroidManager object, as the plug-in's messages do.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum InMobiAdPosition { TOP_LEFT, TOP_CENTER, TOP_RIGHT, LEFT_CENTER_VERTICAL, CENTER, RIGHT_CENTER_VERTICAL, BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT }

public enum InMobiAdSize { IM_UNITY_BANNER, IM_UNITY_MEDIUM_RECTANGLE, IM_UNITY_LEADERBOARD }

public enum InMobiLogLevel { None, Debug, Verbose }

public enum IMErrorCode { INVALID_REQUEST, INTERNAL_ERROR, NO_FILL, NETWORK_ERROR }

public static class InMobiAndroid
{
    static string state = "INIT";

    // Host settings: the error the next loads fail with (none: they load), and whether the user leaves the
    // app through a shown ad instead of closing it.
    public static IMErrorCode? LoadError = IMErrorCode.NO_FILL;
    public static bool LeaveApplicationOnShow;

    // What the plug-in was asked for, for the host to see.
    public static string AppId { get; private set; }
    public static bool BannerShowing { get; private set; }
    public static int InterstitialsShown { get; private set; }

    public static void Reset()
    {
        state = "INIT";
        LoadError = IMErrorCode.NO_FILL;
        LeaveApplicationOnShow = false;
        AppId = null;
        BannerShowing = false;
        InterstitialsShown = 0;
    }

    public static void setLogLevel(InMobiLogLevel level)
    {
    }

    public static void init(string appId, Dictionary<string, string> parameters)
    {
        AppId = appId;
        state = "ACTIVE";
    }

    public static string getInterstitialState()
    {
        return state;
    }

    public static void loadInterstitial(string appId)
    {
        state = "LOADING";
        var error = LoadError;
        InMobiAndroidManager.Post(() =>
        {
            if (error == null)
            {
                state = "READY";
                InMobiAndroidManager.Raise(0, error);
            }
            else
            {
                state = "ACTIVE";
                InMobiAndroidManager.Raise(1, error);
            }
        });
    }

    public static void showInterstitial()
    {
        if (state != "READY")
        {
            return;
        }
        state = "ACTIVE";
        InterstitialsShown++;
        var leave = LeaveApplicationOnShow;
        InMobiAndroidManager.Post(() => InMobiAndroidManager.Raise(leave ? 3 : 2, null));
    }

    public static void createBanner(InMobiAdPosition position, string appId, InMobiAdSize size, int refreshInterval)
    {
        BannerShowing = true;
    }

    public static void destroyBanner()
    {
        BannerShowing = false;
    }
}

public class InMobiAndroidManager : MonoBehaviour
{
    public static event Action onInterstitialLoadedEvent;
    public static event Action<IMErrorCode> onInterstitialFailedEvent;
    public static event Action onDismissInterstitialScreenEvent;
    public static event Action onLeaveApplicationEvent;

    static InMobiAndroidManager instance;
    readonly Queue<Action> pending = new Queue<Action>();

    // Queues a message from the plug-in; it arrives on the next frame.
    internal static void Post(Action message)
    {
        if (instance == null)
        {
            var go = new GameObject("InMobiAndroidManager");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<InMobiAndroidManager>();
        }
        instance.pending.Enqueue(message);
    }

    // The plug-in's messages: 0 loaded, 1 failed, 2 dismissed, 3 left the application.
    internal static void Raise(int message, IMErrorCode? error)
    {
        var e = message == 0 ? onInterstitialLoadedEvent : message == 2 ? onDismissInterstitialScreenEvent : message == 3 ? onLeaveApplicationEvent : null;
        if (e != null) e();
        if (message == 1 && onInterstitialFailedEvent != null) onInterstitialFailedEvent(error.Value);
    }

    void Update()
    {
        for (var n = pending.Count; n > 0; n--)
        {
            pending.Dequeue()();
        }
    }
}
