using System.Collections.Generic;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Dornetro user profile info.
    /// </summary>
    public class Profile
    {
        /// <summary>
        /// User displayed name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// A note about me.
        /// </summary>
        public string AboutMe { get; set; }

        /// <summary>
        /// Thumbnail url.
        /// </summary>
        public string Thumbnail { get; set; }

        /// <summary>
        /// Profile title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Image links.
        /// </summary>
        public List<ImageLink> Images { get; set; }

        /// <summary>
        /// Account linked to this profile; may be null.
        /// </summary>
        public Account Account { get; set; }
    }    
}
