/*
 * Overrides the global shadow distance while this component exists.
 */
using UnityEngine;

namespace Cyvanix.Dornetro
{
    class ShadowDistanceOverride : MonoBehaviour
    {
        public float ShadowDistance = 10f;

        float old;

        void Awake()
        {
            // Read before overwriting so that OnDestroy can restore the earlier distance.
            old = QualitySettings.shadowDistance;
            QualitySettings.shadowDistance = ShadowDistance;
        }

        void OnDestroy()
        {
            QualitySettings.shadowDistance = old;
        }
    }
}
