using System;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Where an animation may stand in a generated dance; an animation may carry several flags,
    /// and MoveContextHelper.HasFlag matches any of them.
    /// </summary>
    [Flags]
    public enum MoveContext
    {
        Open = 1,
        Close = 2,
        Move = 4,
        Stop = 8,
        Start_Move = 16,
        Free = 32,
        Homing = 64,
        Step = 128,
    }
}
