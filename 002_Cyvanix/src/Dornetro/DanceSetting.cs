/*
 * Span from Start to End; Duration is End minus Start, and is negative if End precedes Start.
 */
using UnityEngine;

namespace Cyvanix.Dornetro
{
    public struct DanceSetting
    {
        public float Start;
        public float End;
        public float Duration {
            get {
                return End - Start;
            }
        }
    }
}
