using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Link to an image shown in a profile, with its display size and a target link.
    /// </summary>
    public class ImageLink
    {
        /// <summary>
        /// Friend name.
        /// </summary>
        public string Name;

        /// <summary>
        /// <see cref="Image"/> display size.
        /// </summary>
        public Vector2 DisplaySize;

        /// <summary>
        /// Hyper link.
        /// </summary>
        public string Link;

        /// <summary>
        /// Free-form data attached by the caller; this class never reads it.
        /// </summary>
        public object Tag;        
    }    
}
