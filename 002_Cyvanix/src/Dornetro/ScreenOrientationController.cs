using System.Collections.Generic;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Keeps the enabled ScreenOrientationRequests: the latest one decides the orientation,
    /// portrait when it is PortraitOnly, free rotation otherwise or when none is left.
    /// </summary>
    public class ScreenOrientationController : MonoBehaviour
    {
        List<ScreenOrientationRequest> requests = new List<ScreenOrientationRequest>();

        public void Set(ScreenOrientationRequest request)
        {
            requests.Remove(request);
            requests.Add(request);
            Apply();
        }

        public void Reset(ScreenOrientationRequest request)
        {
            requests.Remove(request);
            Apply();
        }

        void Apply()
        {
            Screen.orientation = requests.Count > 0 && requests[requests.Count - 1].PortraitOnly ? ScreenOrientation.Portrait : ScreenOrientation.AutoRotation;
        }
    }
}
