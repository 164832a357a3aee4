using UnityEngine;

namespace Cyvanix.AppSteroid.Gui
{
    /// <summary>
    /// The SDK GUI's own loading spinner; ActivityIndicator shows the device's native one instead.
    /// </summary>
    public class LoadingSpinner : MonoBehaviour
    {
    }
}
