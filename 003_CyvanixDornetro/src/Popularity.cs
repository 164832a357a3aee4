namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Dornetro user popularity.
    /// </summary>
    public class Popularity
    {
        /// <summary>
        /// Fan flag.
        /// </summary>
        public bool Fan { get; set; }

        /// <summary>
        /// Start user flag.
        /// </summary>
        public bool Star { get; set; }

        /// <summary>
        /// Fan count.
        /// </summary>
        public int FanCount { get; set; }

        /// <summary>
        /// Start user count.
        /// </summary>
        public int StartCount { get; set; }

        /// <summary>
        /// Count of you rock.
        /// </summary>
        public int YouRockCount { get; set; }
    }
}
