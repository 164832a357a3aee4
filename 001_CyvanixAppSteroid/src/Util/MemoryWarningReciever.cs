using UnityEngine;

namespace Cyvanix.AppSteroid.Util
{
    /// <summary>
    /// Receives the device's low-memory warning, sent by the native side to this object by name, and
    /// frees what the SDK no longer holds.
    /// </summary>
    public class MemoryWarningReciever : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void OnReceiveMemoryWarning(string message)
        {
            System.GC.Collect();
        }
    }
}
