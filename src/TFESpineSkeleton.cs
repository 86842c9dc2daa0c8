using Spine.Unity;
using UnityEngine;
using WelraNo.Spine;

/// <summary>
/// Skin and draw order of an enemy's Spine skeleton. The skins are named after TFE.EnemySkin in
/// lower case, e.g. "green" or "gold".
/// </summary>
public class TFESpineSkeleton : MonoBehaviour
{
    ISkeletonAnimation iSkeletonAnimation;
    IAnimationStateComponent iAnimationState;
    ISkeletonComponent iSkeletonComponent;

    void Awake()
    {
        this.GetSpineInterfaces(out iAnimationState, out iSkeletonAnimation, out iSkeletonComponent);
    }

    /// <summary>
    /// Slots go back to the setup pose so the new skin's attachments show at once.
    /// </summary>
    public void SetSkin(TFE.EnemySkin skin)
    {
        iSkeletonComponent.Skeleton.SetSkin(skin.ToString().ToLower());
        iSkeletonComponent.Skeleton.SetSlotsToSetupPose();
    }

    /// <summary>
    /// Without keepInternalOrder every renderer below gets the order. With it the first renderer
    /// gets the order and the others move by the same amount, so they stay in front of or behind
    /// it as before. For example, orders 2 and 5 set to 10 become 10 and 13.
    /// </summary>
    public void SetOrder(int order, bool keepInternalOrder)
    {
        var renderers = GetComponentsInChildren<MeshRenderer>(true);
        if (renderers.Length == 0) return;

        int shift = order - renderers[0].sortingOrder;
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingOrder = keepInternalOrder ? renderers[i].sortingOrder + shift : order;
        }
    }
}
