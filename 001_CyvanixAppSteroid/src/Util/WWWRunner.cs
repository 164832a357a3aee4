using UnityEngine;

namespace Cyvanix.AppSteroid.Util
{
    /// <summary>
    /// Runs the SDK's WWW downloads as coroutines of the MonoBehaviour it is made with (the FAS object).
    /// </summary>
    public class WWWRunner
    {
        protected MonoBehaviour runner;

        public WWWRunner(MonoBehaviour runner)
        {
            this.runner = runner;
        }
    }
}
