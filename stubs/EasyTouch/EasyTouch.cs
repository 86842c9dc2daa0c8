// Stand-in for EasyTouch (HedgehogTeam.EasyTouch), an input device: the host raises the touch gestures, which
// reach the handlers registered on EasyTouch's events.
using System;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        /// <summary>The object under the touch, or null.</summary>
        public GameObject pickedObject;
    }

    public class EasyTouch
    {
        public static event Action<Gesture> On_TouchDown;
        public static event Action<Gesture> On_TouchUp;
        public static event Action<Gesture> On_SimpleTap;

        // The host's calls: a touch goes down, comes up, and a short one counts as a tap.
        public static void RaiseTouchDown(GameObject picked) { On_TouchDown?.Invoke(new Gesture { pickedObject = picked }); }
        public static void RaiseTouchUp(GameObject picked) { On_TouchUp?.Invoke(new Gesture { pickedObject = picked }); }
        public static void RaiseSimpleTap(GameObject picked) { On_SimpleTap?.Invoke(new Gesture { pickedObject = picked }); }
    }
}
