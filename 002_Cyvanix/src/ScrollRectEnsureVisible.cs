/*
 * Scrolls a ScrollRect so that a target's center moves to the center of MaskTransform. Both
 * centers are mapped into the scroll rect's local space. Their difference is divided by the
 * scrollable range to get normalized units, which are then subtracted from normalizedPosition.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectEnsureVisible : MonoBehaviour
{
    /// <summary>
    /// スクロールのマスク領域
    /// </summary>
    public RectTransform MaskTransform;

    ScrollRect scrollRect;
    RectTransform scrollTransform;
    RectTransform content;

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        scrollTransform = scrollRect.transform as RectTransform;
        content = scrollRect.content;
    }

    public void ScrollTo(RectTransform target)
    {
        var localTargetPosition = scrollTransform.InverseTransformPoint(GetWorldPivotPosition(target));
        var localMaskPosition = scrollTransform.InverseTransformPoint(GetWorldPivotPosition(MaskTransform));

        // スクロール領域の中心から見たターゲットの相対位置
        Vector3 offset = localMaskPosition - localTargetPosition;
        offset.z = 0; // Z軸は無視します。
        if (!scrollRect.horizontal) offset.x = 0; // 横方向不可なら除外
        if (!scrollRect.vertical) offset.y = 0; // 縦方向不可なら除外

        // Content にかかる拡大率を考慮した位置
        var scrollRange = content.rect.size - scrollTransform.rect.size;
        // If the content is 1000 high and the view is 200 high, the range is 800, so a target 400
        // below the mask center gives 0.5 and normalized y drops by 0.5.
        var contentOffset = new Vector2(offset.x / scrollRange.x, offset.y / scrollRange.y);

        // 新しい表示位置
        Vector2 pos = scrollRect.normalizedPosition - contentOffset;
        if (scrollRect.movementType != ScrollRect.MovementType.Unrestricted)
        {
            // ScrollRect.MovementType.Unrestricted以外なら、pos を 0.0～1.0 の範囲に収めます。
            pos.x = Mathf.Clamp01(pos.x);
            pos.y = Mathf.Clamp01(pos.y);
        }
        // 表示位置を反映
        scrollRect.normalizedPosition = pos;
    }

    /// <summary>
    /// RectTransform の中心のワールド座標を返します。
    /// </summary>
    static Vector3 GetWorldPivotPosition(RectTransform target)
    {
        var rect = target.rect;
        // localPosition is at the pivot, and this offset moves it to the center: pivot (0,1) and
        // size (100,40) give (50,-20).
        var pivotPosition = new Vector3((0.5f - target.pivot.x) * rect.size.x, (0.5f - target.pivot.y) * rect.size.y, 0);
        var localPosition = target.localPosition + pivotPosition;
        return target.parent.TransformPoint(localPosition); // localPositionをworldPositionに変換
    }
}
