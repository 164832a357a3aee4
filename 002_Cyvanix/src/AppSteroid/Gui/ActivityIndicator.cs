/*
 * Shows and hides the platform's handheld activity indicator. Show starts a coroutine on the given
 * MonoBehaviour that sets the small style and turns the indicator on, and Hide turns it off.
 */
using System.Collections;
using UnityEngine;

namespace Cyvanix.AppSteroid.Gui
{
    public class ActivityIndicator
    {
        private static LoadingSpinner loadingSpinner;
        public ActivityIndicator()
        {
        }

        public static void Show(MonoBehaviour mono)
        {
            mono.StartCoroutine(Load());
        }

        private static IEnumerator Load()
        {
            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
            Handheld.StartActivityIndicator();
            // Nothing runs after this zero-second wait, so the indicator stays on until Hide stops
            // it.
            yield return new WaitForSeconds(0.0f);
        }

        public static void Hide()
        {
            Handheld.StopActivityIndicator();
        }
    }
}
