/*
 * Records a swipe's start and end positions and its direction, all set through the constructor.
 */
using UnityEngine;

namespace Cyvanix.AppSteroid.Gui
{
    public class FASSwipeInfo
    {
        public Vector2 startPosition;
        public Vector2 endPosition;
        /// <summary>
        /// Left is only the field initializer, and the single constructor always overwrites it.
        /// </summary>
        public Direction direction = Direction.Left;

        public FASSwipeInfo(Vector2 startPosition, Vector2 endPosition, Direction direction)
        {
            this.startPosition = startPosition;
            this.endPosition = endPosition;
            this.direction = direction;
        }

        public enum Direction
        {
            Up,
            Down,
            Left,
            Right
        }
    }
}
