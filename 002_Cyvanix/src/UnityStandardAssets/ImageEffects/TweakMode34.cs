/*
 * Two explicit modes: Basic is zero and Complex is one.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public enum TweakMode34
    {
        Basic = 0,
	    Complex = 1
    }
}
