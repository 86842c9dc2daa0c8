// Stand-in for the Spine runtime's animation state (spine-csharp): tracks of TrackEntry that play,
// queue (delay, mix), loop and raise Start, Event, Complete and End as Update and Apply advance them.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Event
    {
        /// <summary>Int, Float and String start from the data's values, as exported events do.</summary>
        public Event(float time, EventData data)
        {
            Time = time;
            Data = data ?? throw new ArgumentNullException(nameof(data));
            Int = data.Int; Float = data.Float; String = data.String;
        }

        public EventData Data { get; }
        public float Time { get; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }

        public override string ToString() { return Data.Name; }
    }

    public class AnimationStateData
    {
        /// <summary>
        /// Only DefaultMix is kept here. spine-csharp also has SetMix and GetMix for the mix
        /// between a given pair of animations, and its constructor throws on a null skeletonData,
        /// which this one accepts.
        /// </summary>
        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
        public SkeletonData SkeletonData { get; }
        /// <summary>Mix time between an entry and the one that follows it on the same track.</summary>
        public float DefaultMix { get; set; }
    }

    public class TrackEntry
    {
        internal TrackEntry mixingFrom;
        internal float delay, trackLast = -1, nextTrackLast = -1, animationLast = -1, nextAnimationLast = -1, mixTime;

        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public TrackEntry Next { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        /// <summary>Track time at which a non-looping track clears itself.</summary>
        public float TrackEnd { get; set; } = float.MaxValue;
        public float AnimationStart { get; internal set; }
        public float AnimationEnd { get; internal set; }
        public float TimeScale { get; set; } = 1;
        public float Alpha { get; set; } = 1;
        public float MixDuration { get; set; }
        /// <summary>Share of the mix-out during which this entry's timed events still fire.</summary>
        public float EventThreshold { get; set; }
        public bool IsComplete => TrackTime >= AnimationEnd - AnimationStart;

        public event AnimationState.TrackEntryDelegate Start, End, Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        internal float AnimationTime
        {
            get
            {
                if (!Loop) return Math.Min(TrackTime + AnimationStart, AnimationEnd);
                float duration = AnimationEnd - AnimationStart;
                return duration == 0 ? AnimationStart : TrackTime % duration + AnimationStart;
            }
        }

        /// <summary>Track time at which this entry completes its current loop (or its play).</summary>
        internal float TrackComplete
        {
            get
            {
                float duration = AnimationEnd - AnimationStart;
                if (duration != 0)
                {
                    if (Loop) return duration * (1 + (int)(TrackTime / duration));
                    if (TrackTime < duration) return duration;
                }
                return TrackTime;
            }
        }

        internal void RaiseStart() { Start?.Invoke(this); }
        internal void RaiseEnd() { End?.Invoke(this); }
        internal void RaiseComplete() { Complete?.Invoke(this); }
        internal void RaiseEvent(Event e) { Event?.Invoke(this, e); }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        static readonly Animation EmptyAnimation = new Animation("<empty>", 0);

        readonly List<Action> queue = new List<Action>();
        readonly List<Event> fired = new List<Event>();
        bool draining;

        public AnimationState(AnimationStateData data) { Data = data; }

        public AnimationStateData Data { get; }
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        /// <summary>The current entry of each track by index; null where a track is empty. A copy, so the game may change tracks while it walks them.</summary>
        public TrackEntry[] Tracks => tracks.ToArray();

        /// <summary>
        /// spine-csharp also raises Interrupt and Dispose, both here and on each TrackEntry; this
        /// stub has neither. An entry replaced before it played raises only End, and queued entries
        /// dropped by SetAnimation or ClearTrack raise nothing.
        /// </summary>
        public event TrackEntryDelegate Start, End, Complete;
        public event TrackEntryEventDelegate Event;

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) { return SetAnimation(trackIndex, Find(animationName), loop); }

        /// <summary>Replaces the track's entry and drops its queue; the old entry mixes out and ends, or ends at once if it never played.</summary>
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            var current = Expand(trackIndex);
            if (current != null)
            {
                current.Next = null;
                if (current.nextTrackLast == -1)
                {
                    tracks[trackIndex] = current.mixingFrom;
                    QueueEnd(current);
                    current = current.mixingFrom;
                }
            }
            var entry = NewEntry(trackIndex, animation, loop, current);
            SetCurrent(trackIndex, entry);
            Drain();
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) { return AddAnimation(trackIndex, Find(animationName), loop, delay); }

        /// <summary>Queues after the track's last entry. A delay of 0 or less counts back from that entry's completion (less the mix); a positive one from its start.</summary>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            var last = Expand(trackIndex);
            while (last?.Next != null) last = last.Next;
            var entry = NewEntry(trackIndex, animation, loop, last);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                Drain();
            }
            else
            {
                last.Next = entry;
                if (delay <= 0) delay = Math.Max(delay + last.TrackComplete - entry.MixDuration, 0);
            }
            entry.delay = delay;
            return entry;
        }

        /// <summary>Mixes the track out to nothing over mixDuration, then clears it.</summary>
        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            var entry = SetAnimation(trackIndex, EmptyAnimation, false);
            entry.MixDuration = mixDuration;
            entry.TrackEnd = mixDuration;
            return entry;
        }

        public TrackEntry AddEmptyAnimation(int trackIndex, float mixDuration, float delay)
        {
            var entry = AddAnimation(trackIndex, EmptyAnimation, false, delay);
            if (delay <= 0) entry.delay = Math.Max(entry.delay + entry.MixDuration - mixDuration, 0);
            entry.MixDuration = mixDuration;
            entry.TrackEnd = mixDuration;
            return entry;
        }

        public void ClearTracks()
        {
            bool was = draining;
            draining = true;
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
            tracks.Clear();
            draining = was;
            Drain();
        }

        /// <summary>Ends the track's entry and those it mixes from; drops its queue.</summary>
        void ClearTrack(int trackIndex)
        {
            // This is private here, where spine-csharp's ClearTrack is public, so outside code can
            // only clear all tracks at once.
            var current = GetCurrent(trackIndex);
            if (current == null) return;
            QueueEnd(current);
            current.Next = null;
            for (var from = current.mixingFrom; from != null; from = from.mixingFrom) QueueEnd(from);
            current.mixingFrom = null;
            tracks[trackIndex] = null;
            Drain();
        }

        /// <summary>Advances every track by delta scaled by each entry's TimeScale: delays count down, queued entries take over, finished tracks clear.</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                var current = tracks[i];
                if (current == null) continue;
                current.animationLast = current.nextAnimationLast;
                current.trackLast = current.nextTrackLast;
                float currentDelta = delta * current.TimeScale;
                if (current.delay > 0)
                {
                    current.delay -= currentDelta;
                    if (current.delay > 0) continue;
                    currentDelta = -current.delay;
                    current.delay = 0;
                }
                var next = current.Next;
                if (next != null)
                {
                    float nextTime = current.trackLast - next.delay;
                    if (nextTime >= 0)
                    {
                        next.delay = 0;
                        next.TrackTime += current.TimeScale == 0 ? 0 : (nextTime / current.TimeScale + delta) * next.TimeScale;
                        current.TrackTime += currentDelta;
                        SetCurrent(i, next);
                        for (; next.mixingFrom != null; next = next.mixingFrom) next.mixTime += delta;
                        continue;
                    }
                }
                else if (current.trackLast >= current.TrackEnd && current.mixingFrom == null)
                {
                    tracks[i] = null;
                    QueueEnd(current);
                    continue;
                }
                if (current.mixingFrom != null && UpdateMixingFrom(current, delta))
                {
                    for (var from = current.mixingFrom; from != null; from = from.mixingFrom) QueueEnd(from);
                    current.mixingFrom = null;
                }
                current.TrackTime += currentDelta;
            }
            Drain();
        }

        /// <summary>Raises the timed events and completions that the last Update passed over.</summary>
        internal void Apply()
        {
            // spine-csharp's Apply is public, takes the Skeleton and poses it from the animations'
            // timelines. This internal one touches no skeleton: it only queues events and
            // completions and moves the entries' last-time marks.
            foreach (var current in tracks)
            {
                if (current == null || current.delay > 0) continue;
                for (var to = current; to.mixingFrom != null; to = to.mixingFrom)
                {
                    var from = to.mixingFrom;
                    float mix = to.MixDuration == 0 ? 1 : Math.Min(1, to.mixTime / to.MixDuration);
                    if (to.MixDuration > 0) QueueEvents(from, mix < from.EventThreshold);
                    from.nextAnimationLast = from.AnimationTime;
                    from.nextTrackLast = from.TrackTime;
                }
                QueueEvents(current, true);
                current.nextAnimationLast = current.AnimationTime;
                current.nextTrackLast = current.TrackTime;
            }
            Drain();
        }

        bool UpdateMixingFrom(TrackEntry to, float delta)
        {
            var from = to.mixingFrom;
            if (from == null) return true;
            bool finished = UpdateMixingFrom(from, delta);
            from.animationLast = from.nextAnimationLast;
            from.trackLast = from.nextTrackLast;
            if (to.mixTime > 0 && to.mixTime >= to.MixDuration)
            {
                to.mixingFrom = from.mixingFrom;
                QueueEnd(from);
                return finished;
            }
            from.TrackTime += delta * from.TimeScale;
            to.mixTime += delta;
            return false;
        }

        void QueueEvents(TrackEntry entry, bool timed)
        {
            float animationTime = entry.AnimationTime, duration = entry.AnimationEnd - entry.AnimationStart;
            fired.Clear();
            if (timed)
            {
                float lastTime = entry.animationLast, time = animationTime;
                if (entry.Loop && duration != 0 && lastTime > 0) lastTime %= duration;
                entry.Animation.CollectEvents(lastTime, time, fired);
            }
            float trackLastWrapped = entry.trackLast % duration;
            int i = 0;
            for (; i < fired.Count && !(fired[i].Time < trackLastWrapped); i++)
                if (fired[i].Time <= entry.AnimationEnd) QueueEvent(entry, fired[i]);
            bool complete = entry.Loop
                ? duration == 0 || trackLastWrapped > entry.TrackTime % duration
                : animationTime >= entry.AnimationEnd && entry.animationLast < entry.AnimationEnd;
            if (complete) Queue(() => { entry.RaiseComplete(); Complete?.Invoke(entry); });
            for (; i < fired.Count; i++)
                if (fired[i].Time >= entry.AnimationStart) QueueEvent(entry, fired[i]);
        }

        void QueueEvent(TrackEntry entry, Event e) { Queue(() => { entry.RaiseEvent(e); Event?.Invoke(entry, e); }); }
        void QueueEnd(TrackEntry entry) { Queue(() => { entry.RaiseEnd(); End?.Invoke(entry); }); }

        void SetCurrent(int index, TrackEntry current)
        {
            var from = Expand(index);
            tracks[index] = current;
            if (from != null)
            {
                current.mixingFrom = from;
                current.mixTime = 0;
            }
            Queue(() => { current.RaiseStart(); Start?.Invoke(current); });
        }

        TrackEntry NewEntry(int trackIndex, Animation animation, bool loop, TrackEntry last)
        {
            // When an entry precedes it, MixDuration is always DefaultMix. spine-csharp asks
            // Data.GetMix for the pair of animations, which falls back to DefaultMix only when no
            // mix was set for that pair.
            return new TrackEntry
            {
                TrackIndex = trackIndex, Animation = animation, Loop = loop,
                AnimationEnd = animation.Duration,
                MixDuration = last == null ? 0 : Data.DefaultMix
            };
        }

        TrackEntry Expand(int index)
        {
            while (tracks.Count <= index) tracks.Add(null);
            return tracks[index];
        }

        Animation Find(string animationName)
        {
            var animation = Data.SkeletonData.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            return animation;
        }

        void Queue(Action raise) { queue.Add(raise); }

        /// <summary>Raises the queued callbacks in order; callbacks that change the state queue theirs behind.</summary>
        void Drain()
        {
            if (draining) return;
            draining = true;
            try { for (int i = 0; i < queue.Count; i++) queue[i](); }
            finally { queue.Clear(); draining = false; }
        }
    }
}
