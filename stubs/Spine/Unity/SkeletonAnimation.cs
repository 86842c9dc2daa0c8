// Stand-in for spine-unity's SkeletonAnimation and the interfaces the game looks Spine components up by:
// it builds the Skeleton and AnimationState from its SkeletonDataAsset and advances the state with game time.
// Drawing is left out; the MeshRenderer it requires stands there.
using System;
using Spine;
using UnityEngine;

namespace Spine.Unity
{
    public interface ISkeletonComponent
    {
        SkeletonDataAsset SkeletonDataAsset { get; }
        Skeleton Skeleton { get; }
    }

    public interface ISkeletonAnimation
    {
        Skeleton Skeleton { get; }
    }

    public interface IAnimationStateComponent
    {
        Spine.AnimationState AnimationState { get; }
    }

    /// <summary>Drawn by the MeshRenderer beside it, whose sorting order and bounds the game reads.</summary>
    [RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
    public class SkeletonAnimation : MonoBehaviour, ISkeletonComponent, ISkeletonAnimation, IAnimationStateComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        [NonSerialized] public Skeleton skeleton;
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
