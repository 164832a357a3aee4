using UnityEngine;

namespace Cyvanix.AppSteroid.Util
{
    /// <summary>
    /// The object, lasting over scene loads, by whose name the native side would send the device's
    /// low-memory warning; nothing here sends one, so it has no handler for it.
    /// </summary>
    public class MemoryWarningReciever : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
