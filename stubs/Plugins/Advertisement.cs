// Stand-in for the Unity Ads SDK 1.x (UnityEngine.Advertisements.Advertisement): the ad service is not rebuilt.
// Supported on the Android device; initialised, an ad is ready after its precache, and a shown ad calls back on
// the next frame with the result the host sets. No ad service, so no ad finishes (Failed) unless a test sets it.
// Nothing is paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        // Host setting: the result of the next shows.
        public static ShowResult NextResult = ShowResult.Failed;

        public static bool allowPrecache { get; set; }
        public static string GameId { get; private set; }
        public static int Shown { get; private set; }

        public static bool isSupported { get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; } }

        public static bool isInitialized { get; private set; }

        public static void Reset()
        {
            NextResult = ShowResult.Failed;
            allowPrecache = false;
            GameId = null;
            isInitialized = false;
            Shown = 0;
        }

        public static void Initialize(string gameId, bool testMode)
        {
            GameId = gameId;
            isInitialized = isSupported;
        }

        public static bool isReady(string zoneId = null)
        {
            return isInitialized;
        }

        public static void Show(string zoneId = null, ShowOptions options = null)
        {
            var result = isReady(zoneId) ? NextResult : ShowResult.Failed;
            Shown++;
            if (options != null && options.resultCallback != null)
            {
                Advertising.Post(() => options.resultCallback(result));
            }
        }

        // The SDK's callbacks come on frames, through an object of its own.
        class Advertising : MonoBehaviour
        {
            static Advertising instance;
            readonly Queue<Action> pending = new Queue<Action>();

            internal static void Post(Action message)
            {
                if (instance == null)
                {
                    var go = new GameObject("UnityAdsCallbacks");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<Advertising>();
                }
                instance.pending.Enqueue(message);
            }

            void Update()
            {
                for (var n = pending.Count; n > 0; n--)
                {
                    pending.Dequeue()();
                }
            }
        }
    }
}
