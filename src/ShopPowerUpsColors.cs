/*
 * Tints up to three Spine slots per power-up with that power-up's colour on every frame, while
 * keeping each slot's own alpha. Awake gets the skeleton interface. The Start coroutine waits for
 * the skeleton, resolves the slot names into Slot references, waits one second and then sets
 * execute. Only after that does Update start recolouring.
 */
using System;
using System.Collections;
using WelraNo.Extensions;
using WelraNo.Spine;
using JetBrains.Annotations;
using MoreLinq.Extensions;
using Spine;
using Spine.Unity;
using UnityEngine;
using static TFE;

public class ShopPowerUpsColors : MonoBehaviour
{
    [Serializable]
    public class PowerUpSlots
    {
        public PowerUpTypes powerUp;

        [SpineSlot]
        public string slotName1;
        [HideInInspector]
        public Slot slot1;

        [SpineSlot]
        public string slotName2;
        [HideInInspector]
        public Slot slot2;

        [SpineSlot]
        public string slotName3;
        [HideInInspector]
        public Slot slot3;
    }

    public PowerUpSlots[] powerUpsSlots;

    /// <summary>
    /// Filled in Awake; Start polls its Skeleton until Spine has built it.
    /// </summary>
    ISkeletonAnimation iSkeletonAnimation;
    private Color color;

    private void Awake()
    {
        this.GetSpineInterfaces(out _, out iSkeletonAnimation, out _);
    }

    bool execute = false;

    IEnumerator Start()
    {
        // The skeleton can still be null until the Spine component initialises, so FindSlot cannot
        // run before this point.
        yield return new WaitWhile(() => iSkeletonAnimation.Skeleton == null);

        foreach (var ps in powerUpsSlots)
        {
            ps.slot1 = iSkeletonAnimation.Skeleton.FindSlot(ps.slotName1);
            ps.slot2 = iSkeletonAnimation.Skeleton.FindSlot(ps.slotName2);
            ps.slot3 = iSkeletonAnimation.Skeleton.FindSlot(ps.slotName3);
        }

        // execute stays false until this delay ends, so no tint is applied during the first
        // second.
        yield return new WaitForSeconds(1);

        execute = true;
    }

    void Update()
    {
        if (!execute) return;
        Execute();
    }

    void Execute()
    {
        powerUpsSlots.ForEach(
            (s) =>
            {
                color = player.PowerUps[s.powerUp].color;
                // Spine's FindSlot returns null for an unknown or empty slot name, and the ?.
                // skips such slots; the slot's current alpha is passed to SetAlpha.
                s.slot1?.SetColor(color.SetAlpha(s.slot1.GetColor().a));
                s.slot2?.SetColor(color.SetAlpha(s.slot2.GetColor().a));
                s.slot3?.SetColor(color.SetAlpha(s.slot3.GetColor().a));
            }
        );
    }
}
