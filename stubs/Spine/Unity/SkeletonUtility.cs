// Stand-in for spine-unity's SkeletonUtility and SkeletonUtilityBone (objects that follow or drive
// bones): they keep their settings; moving transforms with bones is left out.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonUtility : MonoBehaviour
    {
    }

    public class SkeletonUtilityBone : MonoBehaviour
    {
        public enum Mode { Follow, Override }

        public Mode mode;
        public bool position, rotation, scale;
        public bool zPosition = true;
        public float overrideAlpha = 1;
    }
}
