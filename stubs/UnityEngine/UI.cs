// Stand-in for the Unity engine (UnityEngine.UI and the uGUI parts of UnityEngine): RectTransform layout maths,
// Canvas, the UI components the project uses; nothing is drawn. Setting Slider.value/Toggle.isOn fires
// onValueChanged as in Unity; Button invokes onClick on a pointer click when active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 _sizeDelta = new Vector2(100f, 100f), _pivot = new Vector2(0.5f, 0.5f);

        // The parent's rect, or an empty rect at the origin for a root (then anchoredPosition is localPosition).
        Rect ParentRect
        {
            get { var p = parent as RectTransform; return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f); }
        }

        // Where the anchors put the pivot in the parent's space before anchoredPosition is added.
        Vector2 AnchorReference
        {
            get
            {
                var r = ParentRect;
                return new Vector2(r.x + r.width * Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x),
                    r.y + r.height * Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
            }
        }

        public Rect rect
        {
            get
            {
                var r = ParentRect;
                var size = new Vector2(r.width * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, r.height * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>
        /// anchoredPosition is worked out from localPosition on each read, so resizing the parent
        /// changes anchoredPosition and leaves localPosition as it was; Unity keeps
        /// anchoredPosition and moves the child instead.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { var l = localPosition; var a = AnchorReference; return new Vector2(l.x - a.x, l.y - a.y); }
            set { var a = AnchorReference; localPosition = new Vector3(a.x + value.x, a.y + value.y, localPosition.z); }
        }

        // Changing anchors or pivot keeps anchoredPosition, as Unity does.
        public Vector2 anchorMin { get { return _anchorMin; } set { var p = anchoredPosition; _anchorMin = value; anchoredPosition = p; } }
        public Vector2 anchorMax { get { return _anchorMax; } set { var p = anchoredPosition; _anchorMax = value; anchoredPosition = p; } }
        public Vector2 pivot { get { return _pivot; } set { var p = anchoredPosition; _pivot = value; anchoredPosition = p; } }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0f);
            corners[1] = new Vector3(r.xMin, r.yMax, 0f);
            corners[2] = new Vector3(r.xMax, r.yMax, 0f);
            corners[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (var i = 0; i < 4; i++)
            {
                corners[i] = TransformPoint(corners[i]);
            }
        }
    }

    public partial class Font : Object
    {
    }

    public sealed partial class Canvas : Behaviour
    {
    }

    public static partial class RectTransformUtility
    {
        // A screen point as a ray: through the camera, or straight into the screen for an overlay (no camera).
        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null)
            {
                return cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
            }
            return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            var ray = ScreenPointToRay(cam, screenPoint);
            var normal = rect.rotation * Vector3.back;
            var denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-6f)
            {
                return false;
            }
            var t = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            var p = rect.InverseTransformPoint(ray.origin + ray.direction * t);
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public partial class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;
    }

    public partial class MaskableGraphic : Graphic
    {
    }

    public partial class Text : MaskableGraphic
    {
        public string text = "";
    }

    public partial class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public partial class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
    {
        public Graphic targetGraphic;
        bool _interactable = true;

        public bool interactable { get { return _interactable; } set { _interactable = value; } }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        public virtual bool IsInteractable()
        {
            return _interactable;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                Select();
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Empty here, so selecting or deselecting changes nothing in how it looks; Unity's
        /// Selectable updates its selection state and plays its colour, sprite or animation
        /// transition.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public partial class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public partial class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public partial class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public partial class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        bool _isOn;

        public bool isOn
        {
            get { return _isOn; }
            set { Set(value); }
        }

        void Set(bool value)
        {
            if (_isOn == value)
            {
                return;
            }
            _isOn = value;
            // Unity keeps the graphic enabled and fades its alpha, and also notifies the toggle's
            // group; this stub switches Graphic.enabled and has no group.
            if (graphic != null)
            {
                graphic.enabled = _isOn;
            }
            onValueChanged.Invoke(_isOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public partial class Slider : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        [Serializable]
        public partial class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged = new SliderEvent();
        public RectTransform fillRect;
        public Direction direction;
        float _minValue, _maxValue = 1f, _value;

        public float maxValue { get { return _maxValue; } set { _maxValue = value; Set(_value); } }
        public float value { get { return _value; } set { Set(value); } }

        public float normalizedValue
        {
            get { return Mathf.Approximately(_minValue, _maxValue) ? 0f : Mathf.InverseLerp(_minValue, _maxValue, _value); }
            set { this.value = Mathf.Lerp(_minValue, _maxValue, value); }
        }

        void Set(float input)
        {
            var v = Mathf.Clamp(input, Mathf.Min(_minValue, _maxValue), Mathf.Max(_minValue, _maxValue));
            if (_value == v)
            {
                return;
            }
            // fillRect is never moved or resized here; Unity's slider sets the fill's anchors to
            // match the new value.
            _value = v;
            onValueChanged.Invoke(v);
        }

        // The pointer's place along the slider's own rect gives the value, as Unity's drag does.
        void UpdateDrag(PointerEventData eventData)
        {
            // Unity measures the pointer against the handle's or the fill's parent rect, not the
            // slider's own, and keeps the pointer's offset from a grabbed handle.
            var rt = transform as RectTransform;
            Vector2 local;
            if (rt == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out local))
            {
                return;
            }
            var r = rt.rect;
            var vertical = direction == Direction.BottomToTop || direction == Direction.TopToBottom;
            var size = vertical ? r.height : r.width;
            if (size <= 0f)
            {
                return;
            }
            var n = Mathf.Clamp01(vertical ? (local.y - r.yMin) / size : (local.x - r.xMin) / size);
            normalizedValue = direction == Direction.RightToLeft || direction == Direction.TopToBottom ? 1f - n : n;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
            {
                return;
            }
            base.OnPointerDown(eventData);
            UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                UpdateDrag(eventData);
            }
        }
    }

    public partial class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable]
        public partial class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        RectTransform ViewRect { get { return transform as RectTransform; } }

        // The content's rect in the view's space.
        Bounds ContentBounds()
        {
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            var b = new Bounds(ViewRect.InverseTransformPoint(corners[0]), Vector3.zero);
            for (var i = 1; i < 4; i++)
            {
                b.Encapsulate(ViewRect.InverseTransformPoint(corners[i]));
            }
            return b;
        }

        float GetNormalized(int axis)
        {
            if (content == null)
            {
                return 0f;
            }
            var view = ViewRect.rect;
            var c = ContentBounds();
            var viewMin = axis == 0 ? view.xMin : view.yMin;
            var viewSize = axis == 0 ? view.width : view.height;
            var hidden = c.size[axis] - viewSize;
            if (hidden <= 0f)
            {
                return viewMin > c.min[axis] ? 1f : 0f;
            }
            return (viewMin - c.min[axis]) / hidden;
        }

        void SetNormalized(float value, int axis)
        {
            if (content == null)
            {
                return;
            }
            var view = ViewRect.rect;
            var c = ContentBounds();
            var viewMin = axis == 0 ? view.xMin : view.yMin;
            var hidden = c.size[axis] - (axis == 0 ? view.width : view.height);
            var offset = viewMin - value * hidden - c.min[axis];
            var p = content.localPosition;
            if (Mathf.Abs(offset) > 0.01f)
            {
                p[axis] += offset;
                content.localPosition = p;
                velocity[axis] = 0f;
                onValueChanged.Invoke(normalizedPosition);
            }
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        // A drag moves the content by the pointer's delta on the enabled axes; Clamped keeps it in range.
        void MoveBy(Vector2 delta)
        {
            if (content == null)
            {
                return;
            }
            if (!horizontal)
            {
                delta.x = 0f;
            }
            if (!vertical)
            {
                delta.y = 0f;
            }
            // The pointer's delta is in screen pixels and is added as it is; Unity first converts
            // the pointer into the view's local space, so the content follows the pointer on a
            // scaled canvas.
            content.anchoredPosition += delta;
            // Elastic acts as Unrestricted here, with no rubber-band resistance while dragging and
            // no pull back afterwards, and there is no inertia, since velocity is only ever set to
            // zero; Unity's ScrollRect does all three.
            if (movementType == MovementType.Clamped)
            {
                var n = normalizedPosition;
                normalizedPosition = new Vector2(Mathf.Clamp01(n.x), Mathf.Clamp01(n.y));
            }
            onValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            velocity = Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive())
            {
                MoveBy(eventData.delta);
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    // The project names this namespace only (a using); one of its types keeps the namespace in being.
    public enum UserScope { Global, FriendsOnly }
}
