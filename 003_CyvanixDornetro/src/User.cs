using System;
using System.Collections.Generic;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Dornetro user.
    /// </summary>
    public class User
    {
        /// <summary>
        /// User identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Account name.
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// Display name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Thumbnail url.
        /// </summary>
        public string Thumbnail { get; set; }

        /// <summary>
        /// User profile.
        /// </summary>
        public Profile Profile { get; set; }

        /// <summary>
        /// Popularity spec.
        /// </summary>
        public Popularity Popularity { get; set; }

        /// <summary>
        /// User tag.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Avatars owned by this user; may be null.
        /// </summary>
        public List<Avatar> Avatars { get; set; }
        /// <summary>
        /// Callback for a change to Tag; this class never invokes it.
        /// </summary>
        public System.Action<User> TagChanged { get; set; }
    }
}
