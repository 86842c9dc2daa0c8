/*
 * Mirrors one skeleton slot's colour onto any mix of TextMeshPro, TextMeshProUGUI, SpriteRenderer
 * and UI Image targets. Awake gets the Spine interfaces, Start waits for the skeleton and looks up
 * the slot by name, and Update then runs Execute every frame. Until Start has found the slot,
 * Execute returns early.
 */
using System.Collections;
using System.Collections.Generic;
using WelraNo;
using WelraNo.Spine;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpineFollowSlotColor : MonoBehaviour
{
    public bool onlyAlpha;
    /// <summary>
    /// SpineSlot lets the Inspector pick from the skeleton's slot names. The name is looked up only
    /// once, in Start, so changing it later has no effect.
    /// </summary>
    [SpineSlot] public string slotName;
    public TextMeshProUGUI tmpUI;
    public TextMeshPro tmp;
    public SpriteRenderer spriteRenderer;
    public Image image;
    
    private ISkeletonAnimation iSkeletonAnimation;
    private IAnimationStateComponent iAnimationState;

    private Slot slot;
    
    private Color slotColor;

    void Awake()
    {
        this.GetSpineInterfaces(out iAnimationState, out iSkeletonAnimation, out var iSkeletonComponent);
    }
    
    IEnumerator Start()
    {
        // FindSlot returns null for an unknown name, and Execute then does nothing.
        yield return new WaitWhile(() => iSkeletonAnimation.Skeleton == null);
        slot = iSkeletonAnimation.Skeleton.FindSlot(slotName);
        
        Execute();
    }

    void Update()
    {
        Execute();
    }
    
    /// <summary>
    /// Copies the slot colour every frame onto each target that is assigned. With onlyAlpha, each
    /// target keeps its own RGB.
    /// </summary>
    void Execute()
    {
        if (slot == null)
        {
            return;
        }
        
        slotColor = slot.GetColor();

        if (tmp)
        {
            // For example, with onlyAlpha set and a slot colour of (1, 0, 0, 0.5), a white target
            // becomes (1, 1, 1, 0.5).
            tmp.color = onlyAlpha ? new Color(tmp.color.r, tmp.color.g, tmp.color.b, slotColor.a) : slotColor;
        }
        
        if (tmpUI)
        {
            tmpUI.color = onlyAlpha ? new Color(tmpUI.color.r, tmpUI.color.g, tmpUI.color.b, slotColor.a) : slotColor;
        }
        
        if (spriteRenderer)
        {
            spriteRenderer.color = onlyAlpha ? new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, slotColor.a) : slotColor;
        }
        
        if (image)
        {
            image.color = onlyAlpha ? new Color(image.color.r, image.color.g, image.color.b, slotColor.a) : slotColor;
        }
    }
}
