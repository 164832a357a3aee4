using System;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Base of the social data items.
    /// </summary>
    public class Entity
    {
        public Guid Id { get; set; }
    }

    public enum FriendStatus
    {
        None,
        Requested,
        Accepted,
    }
}
