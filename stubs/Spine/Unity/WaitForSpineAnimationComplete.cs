// Stand-in for spine-unity's WaitForSpineAnimationComplete: a coroutine step that waits until the
// track entry raises Complete.
using System.Collections;
using UnityEngine;

namespace Spine.Unity
{
    public class WaitForSpineAnimationComplete : IEnumerator
    {
        bool fired;

        public WaitForSpineAnimationComplete(TrackEntry trackEntry)
        {
            if (trackEntry == null)
            {
                Debug.LogWarning("WaitForSpineAnimationComplete got no TrackEntry; it does not wait.");
                fired = true;
                return;
            }
            trackEntry.Complete += _ => fired = true;
        }

        public object Current => null;
        public bool MoveNext() { return !fired; }
        public void Reset() { fired = false; }
    }
}
