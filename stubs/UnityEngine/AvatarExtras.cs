// Stand-in for UnityEngine.UI's HorizontalLayoutGroup and ContentSizeFitter, as the wardrobe's scrolled list holds them:
// the group puts its active children in a row from its left edge, spacing apart, after each frame's updates, and a
// fitter set to the preferred size makes the rect as wide as the row. Nothing else of Unity's layout system.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class HorizontalLayoutGroup : UIBehaviour
    {
        public float spacing;

        void LateUpdate()
        {
            var x = 0f;
            foreach (Transform child in transform)
            {
                var rect = child as RectTransform;
                if (rect == null || !child.gameObject.activeSelf) continue;
                rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0f, 0.5f);
                rect.anchoredPosition = new Vector2(x, 0f);
                x += rect.sizeDelta.x + spacing;
            }
            var fitter = GetComponent<ContentSizeFitter>();
            var own = (RectTransform)transform;
            if (fitter != null && fitter.horizontalFit == ContentSizeFitter.FitMode.PreferredSize)
                own.sizeDelta = new Vector2(Mathf.Max(0f, x - spacing), own.sizeDelta.y);
        }
    }

    public partial class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        public FitMode horizontalFit;
    }
}
