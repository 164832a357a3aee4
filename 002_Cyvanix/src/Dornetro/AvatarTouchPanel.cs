/*
 * Turns drags into per-frame input for two float parameters of an automaton. Drag callbacks only
 * record the pointer position, and Update writes the movement since the last frame, scaled by
 * Sensibility, and then catches up. OnEnable must look the parameters up by name before Update
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Cyvanix.Dornetro
{
    public class AvatarTouchPanel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public DornetroAutomaton Automaton;
        public string Horizontal = "Horizontal";
        public string Vertical = "Vertical";
        public Vector2 Sensibility = new Vector2(1, 1);
        public bool Logging = false;

        private AutomatonParameter _Horizontal;
        private AutomatonParameter _Vertical;

        public void OnEnable()
        {
            _Horizontal = Automaton.Automaton.GetFloatParameter(Horizontal);
            _Vertical = Automaton.Automaton.GetFloatParameter(Vertical);
        }

        private Vector2 position;
        private Vector2 newPosition;

        public void Apply(Vector2 newPosition)
        {
            this.newPosition = newPosition;
        }

        public void Update()
        {
            // With no drag the target stays put, so delta is zero: a move from (100,50) to
            // (130,40) gives (30,-10) in that frame and (0,0) in the next idle one.
            var delta = newPosition - position;
            if (Logging)
                Debug.LogFormat("Update: _Horizontal = {0}, _Vertical = {1}, delta = {2}", _Horizontal, _Vertical, delta);

            _Horizontal._(i => i.FloatValue = delta.x * Sensibility.x);
            _Vertical._(i => i.FloatValue = delta.y * Sensibility.y);
            position = newPosition;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (Logging)
                Debug.Log("OnBeginDrag");
            // Setting position too makes the first frame of a drag yield zero instead of a jump
            // from where the last drag ended.
            position = eventData.position;
            Apply(eventData.position);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (Logging)
                Debug.Log("OnDrag");
            Apply(eventData.position);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (Logging)
                Debug.Log("OnEndDrag");
            Apply(eventData.position);
            Apply(eventData.position);
        }
    }
}
