/*
 * Three outcomes, Failed, Skipped and Finished, numbered zero to two.
 */
using UnityEngine;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }
}
