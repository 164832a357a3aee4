/*
 * Holds a pause flag and a callback that receives a ShowResult.
 */
using System;

namespace UnityEngine.Advertisements
{
    public class ShowOptions
    {
        public bool pause { get; set; }
        
        public System.Action<ShowResult> resultCallback { get; set; }

        public ShowOptions() {}
    }
}
