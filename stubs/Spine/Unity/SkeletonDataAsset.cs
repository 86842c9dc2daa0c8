// Stand-in for spine-unity's SkeletonDataAsset: holds the skeleton data (built in code with
// InitializeWithData, as the exported files cannot be had) and the mix settings of its animation states.
using Spine;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        SkeletonData skeletonData;
        AnimationStateData stateData;

        public void InitializeWithData(SkeletonData sd)
        {
            skeletonData = sd;
            stateData = new AnimationStateData(sd);
        }

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData == null && !quiet) Debug.LogError("SkeletonDataAsset " + name + " holds no skeleton data.");
            return skeletonData;
        }

        /// <summary>A new skeleton in its setup pose and a new animation state, or nulls when no data is held.</summary>
        internal void Build(out Skeleton skeleton, out Spine.AnimationState state)
        {
            skeleton = skeletonData == null ? null : new Skeleton(skeletonData);
            state = skeletonData == null ? null : new Spine.AnimationState(stateData);
        }
    }
}
