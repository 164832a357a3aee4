using System.Collections.Generic;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// A request to show the busy indicator: the indicator stays active while any request that
    /// shares it is shown.
    /// </summary>
    public class ProgressRequest : MonoBehaviour
    {
        public GameObject Indicator;

        private static readonly List<ProgressRequest> shown = new List<ProgressRequest>();

        public bool Show
        {
            get { return shown.Contains(this); }
            set
            {
                shown.Remove(this);
                if (value)
                {
                    shown.Add(this);
                }
                Indicator._(i => i.SetActive(shown.Exists(r => r.Indicator == i)));
            }
        }

        void OnDestroy()
        {
            Show = false;
        }
    }
}
