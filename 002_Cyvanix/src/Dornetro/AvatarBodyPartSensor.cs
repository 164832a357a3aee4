/*
 * Marks a sensor with the component that made it and its camera setting.
 */
using UnityEngine;

namespace Cyvanix.Dornetro
{
    public class AvatarBodyPartSensor : MonoBehaviour
    {
        public MonoBehaviour Owner { get; set; }
        public AspectCameraSetting Setting;
    }
}
