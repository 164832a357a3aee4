/*
 * At start, loads the scene named NextLevelName if a name is set, and otherwise stays.
 */
using UnityEngine;

namespace Cyvanix.Dornetro
{
    public class Splash : MonoBehaviour
    {
        public string NextLevelName;

        void Start()
        {
            if (!string.IsNullOrEmpty(NextLevelName))
                Application.LoadLevel(NextLevelName);
        }
    }
}
