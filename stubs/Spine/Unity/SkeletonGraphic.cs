// Stand-in for spine-unity's SkeletonGraphic (a skeleton drawn in the UI): builds the Skeleton and
// AnimationState from its SkeletonDataAsset and advances the state with game time. Drawing is left out.
using System;
using Spine;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic, ISkeletonComponent, ISkeletonAnimation, IAnimationStateComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        [NonSerialized] Skeleton skeleton;
        [NonSerialized] Spine.AnimationState state;

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
        public Spine.AnimationState AnimationState { get { Initialize(false); return state; } }

        /// <summary>Builds the skeleton and its state from skeletonDataAsset; keeps the ones built unless overwrite.</summary>
        public void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            skeletonDataAsset?.Build(out skeleton, out state);
        }

        void Awake() { Initialize(false); }

        void Update()
        {
            if (state == null) return;
            state.Update(Time.deltaTime);
            state.Apply();
        }
    }
}
