/*
 * Extension helpers around the Spine runtime for Unity. The event checks sort Spine events into
 * audio or MIDI events, using the event data's audio path, its name or its string parameter. The
 * queueing helpers wrap AnimationState calls so that a delay can count from the current playback
 * position. ApplySpineAnimationItem turns one SpineAnimationItem into a set or add call followed
 * by repeated plays. GetRandomItem picks the next item from a pool and keeps a pickupCounter on
 * each item as state between calls. The other helpers find Spine component interfaces, attach or
 * detach AnimationState handlers, resolve partial slot, attachment and animation names, and tint
 * slots by regex.
 */
using Cysharp.Threading.Tasks;
using WelraNo.Extensions;
using MoreLinq;
using Newtonsoft.Json;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Event = Spine.Event;
using AnimationState = Spine.AnimationState;
using Animation = Spine.Animation;

namespace WelraNo.Spine
{
    public static class SpineExtensions
    {
        public static bool IsAudioEvent(this Event e)
        {
            return !string.IsNullOrEmpty(e.Data.AudioPath);
        }

        public static bool IsMidiEventInName(this Event e)
        {
            // The prefix test ignores case, so an event named "midi:kick" counts as well.
            return e.Data.Name.StartsWith("MIDI:", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsMidiEventInStringParam(this Event e)
        {
            return e.String.StartsWith("MIDI:", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsMidiEvent(this Event e)
        {
            // The string parameter is checked first, and a match in either the parameter or the
            // name is enough.
            return e.IsMidiEventInStringParam() || e.IsMidiEventInName();
        }

        /// <summary>
        /// With FromNow, the delay is offset by how far the track's current entry has already
        /// played: a delay of 0.5 with TrackTime 1.5 passes 2.0 to Spine. With no current entry the
        /// delay goes through unchanged, and SinceLastQueuedAnimationStartTime passes it as given.
        /// Any other delay type queues nothing and returns null.
        /// </summary>
        public static TrackEntry AddAnimation(this AnimationState state, int track, String animation, bool loop, float delay = 0, SpineDelayType delayType = SpineDelayType.FromNow)
        {
            TrackEntry result = null;
            switch (delayType)
            {
                case SpineDelayType.SinceLastQueuedAnimationStartTime:
                    result = state.AddAnimation(track, animation, loop, delay);
                    break;
                case SpineDelayType.FromNow:
                    var te = state.GetCurrent(track);
                    if (te != null)
                    {
                        delay += te.TrackTime;
                    }
                    result = state.AddAnimation(track, animation, loop, delay);
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Handles the delay the same way as AddAnimation, but for an empty animation that mixes
        /// out over mix seconds. An unhandled delay type returns null.
        /// </summary>
        public static TrackEntry AddEmptyAnimation(this AnimationState state, int track, float mix, float delay = 0, SpineDelayType delayType = SpineDelayType.FromNow)
        {
            TrackEntry result = null;
            switch (delayType)
            {
                case SpineDelayType.SinceLastQueuedAnimationStartTime:
                    result = state.AddEmptyAnimation(track, mix, delay);
                    break;
                case SpineDelayType.FromNow:
                    var te = state.GetCurrent(track);
                    if (te != null)
                    {
                        delay += te.TrackTime;
                    }
                    result = state.AddEmptyAnimation(track, mix, delay);
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns null when item is null. Otherwise the first entry is set or added on item.track,
        /// and further non-looping plays of the same animation are queued behind it.
        /// </summary>
        public static TrackEntry ApplySpineAnimationItem(this AnimationState state, SpineAnimationItem item)
        {
            TrackEntry firstEntry = null;

            if (item == null) return firstEntry;

            // extraPlays counts the plays after the first one. Single with loopCount 3 gives 2
            // extras. Infinite gives none because the first entry already loops.
            var extraPlays = 1;
            // Random.Range with ints excludes the maximum, so loopCountMIN 2 and loopCountMAX 5
            // give 2 to 4 plays, which is 1 to 3 extras. Loop types not listed here keep the
            // starting value of one extra play.
            switch (item.loopType)
            {
                case SpineAnimationItem.LoopEnum.Single: extraPlays = item.loopCount - 1; break;
                case SpineAnimationItem.LoopEnum.Range: extraPlays = UnityEngine.Random.Range(item.loopCountMIN, item.loopCountMAX) - 1; break;
                case SpineAnimationItem.LoopEnum.Infinite: extraPlays = 0; break;
            }

            switch (item.command)
            {
                case SpineAnimationItem.CommandEnum.Add:
                    // An empty animation name queues an empty animation using the skeleton data's
                    // default mix instead of a named animation.
                    if (string.IsNullOrEmpty(item.animation))
                    {
                        firstEntry = state.AddEmptyAnimation(item.track, state.Data.DefaultMix, 0);
                    }
                    else
                    {
                        // The first entry loops only for the Infinite loop type. The other types
                        // play it once and rely on the queued repeats.
                        firstEntry = state.AddAnimation(item.track, item.animation, item.loopType == SpineAnimationItem.LoopEnum.Infinite, 0);
                    }
                    break;
                case SpineAnimationItem.CommandEnum.Set:
                    if (string.IsNullOrEmpty(item.animation))
                    {
                        firstEntry = state.SetEmptyAnimation(item.track, state.Data.DefaultMix);
                    }
                    else
                    {
                        firstEntry = state.SetAnimation(item.track, item.animation, item.loopType == SpineAnimationItem.LoopEnum.Infinite);
                    }
                    break;
                default: break;
            }

            // Repeats are queued only for a named animation. The clamp turns a loopCount of 0
            // (extraPlays -1) into 0 and caps the repeats at 255.
            if (!string.IsNullOrEmpty(item.animation))
            {
                extraPlays = Mathf.Clamp(extraPlays, 0, 255);
                for (var i = 0; i < extraPlays; i++)
                {
                    state.AddAnimation(item.track, item.animation, false, 0);
                }
            }

            // Time scale and alpha are applied to the first entry only. The queued repeats are not
            // changed here.
            firstEntry.TimeScale = item.timeScale;
            firstEntry.Alpha = item.alpha;

            return firstEntry;
        }

        /// <summary>
        /// Chooses one item according to the pickup mode. The pickupCounter on each item carries
        /// state between calls, so the non-random modes depend on the same items being passed each
        /// time. Returns null for a null or empty array.
        /// </summary>
        public static SpineAnimationItem GetRandomItem(this SpineAnimationItem[] items, PickupItemEnum pickup)
        {
            if (items == null || items.Length == 0) return null;

            SpineAnimationItem newAnimItem = null;

            // This is the lowest counter across all items. The modes below choose among the items
            // that hold it.
            var minPickupCounter = items.Min(i => i.pickupCounter);

            switch (pickup)
            {
                case PickupItemEnum.Random:
                    // Plain uniform choice. Counters are neither read nor changed.
                    newAnimItem = items.ElementAt(UnityEngine.Random.Range(0, items.Length));
                    break;
                case PickupItemEnum.RandomNoRepeat:
                    //if we have just one and repeatNoRepeat false repeat it
                    if (items.Length == 1)
                    {
                        newAnimItem = items.ElementAt(UnityEngine.Random.Range(0, items.Length));
                    }
                    else
                    {
                        // One item is picked at random among those still at the lowest counter. It
                        // is then set to 1 and every other item is reset to 0. On the next call
                        // the minimum is 0, so the item just chosen is excluded: with A, B and C
                        // all at 0, picking B leaves only A and C as candidates.
                        var availableItems = items
                            .Where(i => i.pickupCounter == minPickupCounter);

                        newAnimItem = availableItems.ElementAt(UnityEngine.Random.Range(0, availableItems.Count()));

                        newAnimItem.pickupCounter = 1;

                        items
                            .Where(i => i != newAnimItem)
                            .ToList()
                            .ForEach(i => i.pickupCounter = 0);
                    }

                    break;
                case PickupItemEnum.CycleRandom:
                    // Each pick raises the chosen item's counter, so every item is used once, in
                    // random order, before any item is used a second time. For example, counters
                    // 1, 0, 0 allow only the second and third items.
                    var leastUsedItems = items
                        .Where(i => i.pickupCounter == minPickupCounter);

                    newAnimItem = leastUsedItems.ElementAt(UnityEngine.Random.Range(0, leastUsedItems.Count()));

                    newAnimItem.pickupCounter++;
                    break;
                case PickupItemEnum.Cycle:
                    // SkipWhile drops the leading items above the minimum, so the first item in
                    // array order that holds the lowest counter is chosen. Counters 1, 1, 0 pick
                    // the third item. After that all counters are 1, so the first item is picked
                    // next.
                    var fromFirstLeastUsed = items
                        .SkipWhile(i => i.pickupCounter > minPickupCounter);

                    newAnimItem = fromFirstLeastUsed.FirstOrDefault() ?? items.First();

                    newAnimItem.pickupCounter++;
                    break;
                default:
                    break;
            }

            return newAnimItem;
        }

        /// <summary>
        /// List version of the array overload above, with the same modes and the same counter
        /// updates on the items.
        /// </summary>
        public static SpineAnimationItem GetRandomItem(this List<SpineAnimationItem> items, PickupItemEnum pickup)
        {
            if (items == null || items.Count == 0) return null;

            SpineAnimationItem newAnimItem = null;

            var minPickupCounter = items.Min(i => i.pickupCounter);

            switch (pickup)
            {
                case PickupItemEnum.Random:
                    newAnimItem = items.ElementAt(UnityEngine.Random.Range(0, items.Count));
                    break;
                case PickupItemEnum.RandomNoRepeat:
                    //if we have just one and repeatNoRepeat false repeat it
                    if (items.Count == 1)
                    {
                        newAnimItem = items.ElementAt(UnityEngine.Random.Range(0, items.Count));
                    }
                    else
                    {
                        var availableItems = items
                            .Where(i => i.pickupCounter == minPickupCounter);

                        newAnimItem = availableItems.ElementAt(UnityEngine.Random.Range(0, availableItems.Count()));

                        newAnimItem.pickupCounter = 1;

                        items
                            .Where(i => i != newAnimItem)
                            .ToList()
                            .ForEach(i => i.pickupCounter = 0);
                    }

                    break;
                case PickupItemEnum.CycleRandom:
                    var leastUsedItems = items
                        .Where(i => i.pickupCounter == minPickupCounter);

                    newAnimItem = leastUsedItems.ElementAt(UnityEngine.Random.Range(0, leastUsedItems.Count()));

                    newAnimItem.pickupCounter++;
                    break;
                case PickupItemEnum.Cycle:
                    var fromFirstLeastUsed = items
                        .SkipWhile(i => i.pickupCounter > minPickupCounter);

                    newAnimItem = fromFirstLeastUsed.FirstOrDefault() ?? items.First();

                    newAnimItem.pickupCounter++;
                    break;
                default:
                    break;
            }

            return newAnimItem;
        }

        /// <summary>
        /// Scope used by GetSpineInterfaces: the object alone, the object and its ancestors, or the
        /// object and its descendants.
        /// </summary>
        public enum FindIn
        {
            Self,
            Parent,
            Children
        }

        /// <summary>
        /// Dispatches to the lookup for the chosen scope. An unhandled scope leaves all three
        /// results null.
        /// </summary>
        public static void GetSpineInterfaces(this GameObject gameObject, FindIn findIn, out IAnimationStateComponent iAnimationState, out ISkeletonAnimation iSkeletonAnimation, out ISkeletonComponent iSkeletonComponent)
        {
            iAnimationState = null;
            iSkeletonAnimation = null;
            iSkeletonComponent = null;

            switch (findIn)
            {
                case FindIn.Self:
                    GetSpineInterfaces(gameObject, out iAnimationState, out iSkeletonAnimation, out iSkeletonComponent);
                    break;
                case FindIn.Parent:
                    GetSpineInterfacesInParent(gameObject, out iAnimationState, out iSkeletonAnimation, out iSkeletonComponent);
                    break;
                case FindIn.Children:
                    GetSpineInterfacesInChildren(gameObject, out iAnimationState, out iSkeletonAnimation, out iSkeletonComponent);
                    break;
                default: break;
            }
        }

        public static void GetSpineInterfaces(this Component component, FindIn findIn, out IAnimationStateComponent iAnimationState, out ISkeletonAnimation iSkeletonAnimation, out ISkeletonComponent iSkeletonComponent)
        {
            GetSpineInterfaces(component.gameObject, findIn, out iAnimationState, out iSkeletonAnimation, out iSkeletonComponent);
        }

        /// <summary>
        /// Each interface is looked up separately with GetComponent on this object only, so any of
        /// the three can be null on its own.
        /// </summary>
        public static void GetSpineInterfaces(this GameObject gameObject, out IAnimationStateComponent iAnimationState, out ISkeletonAnimation iSkeletonAnimation, out ISkeletonComponent iSkeletonComponent)
        {
            iAnimationState = null;
            iSkeletonAnimation = null;
            iSkeletonComponent = null;

            iSkeletonAnimation = gameObject.GetComponent<ISkeletonAnimation>();
            iAnimationState = gameObject.GetComponent<IAnimationStateComponent>();
            iSkeletonComponent = gameObject.GetComponent<ISkeletonComponent>();
        }

        public static void GetSpineInterfaces(this Component component, out IAnimationStateComponent iAnimationState, out ISkeletonAnimation iSkeletonAnimation, out ISkeletonComponent iSkeletonComponent)
        {
            GetSpineInterfaces(component.gameObject, out iAnimationState, out iSkeletonAnimation, out iSkeletonComponent);
        }

        /// <summary>
        /// GetComponentInParent searches this object first and then its ancestors, so the three
        /// results may come from different objects.
        /// </summary>
        public static void GetSpineInterfacesInParent(this GameObject gameObject, out IAnimationStateComponent iAnimationState, out ISkeletonAnimation iSkeletonAnimation, out ISkeletonComponent iSkeletonComponent)
        {
            iAnimationState = null;
            iSkeletonAnimation = null;
            iSkeletonComponent = null;

            iSkeletonAnimation = gameObject.GetComponentInParent<ISkeletonAnimation>();
            iAnimationState = gameObject.GetComponentInParent<IAnimationStateComponent>();
            iSkeletonComponent = gameObject.GetComponentInParent<ISkeletonComponent>();
        }

        public static void GetSpineInterfacesInParent(this Component component, out IAnimationStateComponent iAnimationState, out ISkeletonAnimation iSkeletonAnimation, out ISkeletonComponent iSkeletonComponent)
        {
            GetSpineInterfacesInParent(component.gameObject, out iAnimationState, out iSkeletonAnimation, out iSkeletonComponent);
        }

        /// <summary>
        /// GetComponentInChildren searches this object and then its descendants, and each result is
        /// the first match found for that interface.
        /// </summary>
        public static void GetSpineInterfacesInChildren(this GameObject gameObject, out IAnimationStateComponent iAnimationState, out ISkeletonAnimation iSkeletonAnimation, out ISkeletonComponent iSkeletonComponent)
        {
            iAnimationState = null;
            iSkeletonAnimation = null;
            iSkeletonComponent = null;

            iSkeletonAnimation = gameObject.GetComponentInChildren<ISkeletonAnimation>();
            iAnimationState = gameObject.GetComponentInChildren<IAnimationStateComponent>();
            iSkeletonComponent = gameObject.GetComponentInChildren<ISkeletonComponent>();
        }

        public static void GetSpineInterfacesInChildren(this Component component, out IAnimationStateComponent iAnimationState, out ISkeletonAnimation iSkeletonAnimation, out ISkeletonComponent iSkeletonComponent)
        {
            GetSpineInterfacesInChildren(component.gameObject, out iAnimationState, out iSkeletonAnimation, out iSkeletonComponent);
        }

        /// <summary>
        /// This is a coroutine, so it runs only when started, for example through StartCoroutine.
        /// If the AnimationState is not ready yet, it waits frame by frame until it is, then
        /// attaches only the handlers that were passed. Running it twice with the same delegates
        /// attaches them twice.
        /// </summary>
        public static IEnumerator SubscribeEvents(this IAnimationStateComponent i, AnimationState.TrackEntryDelegate onStart = null, AnimationState.TrackEntryEventDelegate onEvent = null, AnimationState.TrackEntryDelegate onComplete = null, AnimationState.TrackEntryDelegate onEnd = null)
        {
            if (i == null)
            {
                Debug.LogError("IAnimationStateComponent is NULL!!!");
                yield break;
            }

            if (i.AnimationState == null)
            {
                Debug.LogWarning("i.AnimationState is null wating for it...");
                yield return new WaitWhile(() => i.AnimationState == null);
            }

            if (onStart != null) i.AnimationState.Start += onStart;
            if (onEvent != null) i.AnimationState.Event += onEvent;
            if (onComplete != null) i.AnimationState.Complete += onComplete;
            if (onEnd != null) i.AnimationState.End += onEnd;
        }

        /// <summary>
        /// Removal needs the same delegate instances that were attached. If AnimationState is still
        /// null this returns with no effect, so a call made while SubscribeEvents is still waiting
        /// leaves those handlers to be attached later.
        /// </summary>
        public static void UnsubscribeEvents(this IAnimationStateComponent i, AnimationState.TrackEntryDelegate onStart = null, AnimationState.TrackEntryEventDelegate onEvent = null, AnimationState.TrackEntryDelegate onComplete = null, AnimationState.TrackEntryDelegate onEnd = null)
        {
            if (i == null || i.AnimationState == null) return;

            if (onStart != null) i.AnimationState.Start -= onStart;
            if (onEvent != null) i.AnimationState.Event -= onEvent;
            if (onComplete != null) i.AnimationState.Complete -= onComplete;
            if (onEnd != null) i.AnimationState.End -= onEnd;
        }

        /// <summary>
        /// Returns the name of the first slot, in skeleton slot order, whose name contains
        /// partialName; the match is case-sensitive. For example, "hand" yields "left_hand" if that
        /// slot comes before "right_hand". Without a match, or without a skeleton, partialName is
        /// returned unchanged.
        /// </summary>
        public static string GetFullSlotName(this ISkeletonComponent skeletonAnimation, string partialName)
        {
            if (skeletonAnimation != null && skeletonAnimation.Skeleton != null)
            {
                foreach (var sl in skeletonAnimation.Skeleton.Slots)
                {
                    if (sl.Data.Name.Contains(partialName)) return sl.Data.Name;
                }
                return partialName;
            }
            return partialName;
        }

        /// <summary>
        /// Works like GetFullSlotName, but searches the attachments that the skeleton's skin holds
        /// for slotName.
        /// </summary>
        public static string GetFullAttachmentName(this ISkeletonComponent skeletonAnimation, string slotName, string partialAttachmentName)
        {
            if (skeletonAnimation != null && skeletonAnimation.Skeleton != null)
            {
                var skin = skeletonAnimation.Skeleton.Skin;
                // With no active skin, the default skin from the skeleton data asset is searched
                // instead.
                if (skin == null) skin = skeletonAnimation.SkeletonDataAsset.GetSkeletonData(true).DefaultSkin;

                var entries = new List<Skin.SkinEntry>();
                var slotIndex = skeletonAnimation.Skeleton.FindSlotIndex(slotName);
                // Fills entries with the skin's attachments for that slot. The first entry whose
                // name contains the partial name is returned.
                skin.GetAttachments(slotIndex, entries);
                foreach (var entry in entries)
                {
                    if (entry.Name.Contains(partialAttachmentName)) return entry.Name;
                }

                return partialAttachmentName;
            }

            return partialAttachmentName;
        }

        /// <summary>
        /// These name helpers return the object's full name when it matches and the search string
        /// itself otherwise. The EndsWith helpers ignore case and the Contains helpers do not:
        /// "Run_Loop" ends with "loop" and yields "Run_Loop", but the Contains variant finds no
        /// "loop" in it.
        /// </summary>
        public static string GetAttachmentNameThatEndsWith(this Skin.SkinEntry e, string search)
        {
            if (e.Attachment.Name.EndsWith(search, StringComparison.OrdinalIgnoreCase)) return e.Attachment.Name;
            return search;
        }

        public static string GetAttachmentNameThatContains(this Skin.SkinEntry e, string search)
        {
            if (e.Attachment.Name.Contains(search)) return e.Attachment.Name;
            return search;
        }

        public static string GetAnimationNameThatEndsWith(this Animation a, string search)
        {
            if (a.Name.EndsWith(search, StringComparison.OrdinalIgnoreCase)) return a.Name;
            return search;
        }

        public static string GetAnimationNameThatContains(this Animation a, string search)
        {
            if (a.Name.Contains(search)) return a.Name;
            return search;
        }

        public static string GetSlotNameThatEndsWith(this SlotData s, string search)
        {
            if (s.Name.EndsWith(search, StringComparison.OrdinalIgnoreCase)) return s.Name;
            return search;
        }

        public static string GetSlotNameThatContains(this SlotData s, string search)
        {
            if (s.Name.Contains(search)) return s.Name;
            return search;
        }

        /// <summary>
        /// Regex.IsMatch is unanchored, so a pattern matches anywhere in a slot name unless ^ and $
        /// are used. A null skeleton returns without any work.
        /// </summary>
        public static void ColorSlots(this Skeleton s, string regexPattern, Color color, bool overrideAlpha = true)
        {
            if (s == null) return;
            foreach (var sl in s.Slots)
            {
                if (Regex.IsMatch(sl.Data.Name, regexPattern))
                {
                    // With overrideAlpha true, the color's own alpha is written. Otherwise the
                    // slot's current alpha is read and passed along with color.
                    sl.SetColor(overrideAlpha ? color : color.A(sl.GetColor().a));
                }
            }
        }
    }
}
