// Stand-in for the Spine runtime's setup data (spine-csharp): skeleton data, bones, slots, skins,
// attachments, animations with their timed events. Built in code (the editor's exported files cannot be had).
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        public List<BoneData> Bones { get; } = new List<BoneData>();
        public List<SlotData> Slots { get; } = new List<SlotData>();
        public List<Skin> Skins { get; } = new List<Skin>();
        /// <summary>The skin whose attachments are used where the current skin has none.</summary>
        public Skin DefaultSkin { get; set; }
        public List<Animation> Animations { get; } = new List<Animation>();

        public Skin FindSkin(string skinName) { return Skins.Find(s => s.Name == skinName); }
        public Animation FindAnimation(string animationName) { return Animations.Find(a => a.Name == animationName); }
    }

    public class BoneData
    {
        public BoneData(int index, string name) { Index = index; Name = name; }
        public int Index { get; }
        public string Name { get; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Rotation { get; set; }
    }

    public class SlotData
    {
        public SlotData(int index, string name, BoneData boneData) { Index = index; Name = name; BoneData = boneData; }
        public int Index { get; }
        public string Name { get; }
        public BoneData BoneData { get; }
        public float R { get; set; } = 1;
        public float G { get; set; } = 1;
        public float B { get; set; } = 1;
        public float A { get; set; } = 1;
        /// <summary>The attachment shown in the setup pose, looked up in the skin by this name.</summary>
        public string AttachmentName { get; set; }
    }

    public class Attachment
    {
        public Attachment(string name) { Name = name; }
        public string Name { get; }
    }

    public class Skin
    {
        public struct SkinEntry
        {
            public SkinEntry(int slotIndex, string name, Attachment attachment) { SlotIndex = slotIndex; Name = name; Attachment = attachment; }
            public int SlotIndex { get; }
            public string Name { get; }
            public Attachment Attachment { get; }
        }

        readonly List<SkinEntry> entries = new List<SkinEntry>();

        public Skin(string name) { Name = name; }
        public string Name { get; }

        public void SetAttachment(int slotIndex, string name, Attachment attachment)
        {
            entries.RemoveAll(e => e.SlotIndex == slotIndex && e.Name == name);
            entries.Add(new SkinEntry(slotIndex, name, attachment));
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            foreach (var e in entries) if (e.SlotIndex == slotIndex && e.Name == name) return e.Attachment;
            return null;
        }

        /// <summary>Adds this skin's entries for the slot to the list.</summary>
        public void GetAttachments(int slotIndex, List<SkinEntry> attachments)
        {
            foreach (var e in entries) if (e.SlotIndex == slotIndex) attachments.Add(e);
        }

        /// <summary>Where a slot shows the old skin's attachment, shows this skin's attachment of the same name.</summary>
        internal void AttachAll(Skeleton skeleton, Skin oldSkin)
        {
            foreach (var e in oldSkin.entries)
            {
                var slot = skeleton.Slots[e.SlotIndex];
                if (slot.Attachment != e.Attachment) continue;
                var attachment = GetAttachment(e.SlotIndex, e.Name);
                if (attachment != null) slot.Attachment = attachment;
            }
        }
    }

    public class EventData
    {
        public EventData(string name) { Name = name; }
        public string Name { get; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; } = "";
        public string AudioPath { get; set; }
    }

    public class Animation
    {
        /// <summary>Events are the animation's event timeline: each fires when the animation time passes its Time.</summary>
        public Animation(string name, float duration, params Event[] events)
        {
            Name = name;
            Duration = duration;
            Events = new List<Event>(events);
            Events.Sort((a, b) => a.Time.CompareTo(b.Time));
        }

        public string Name { get; }
        public float Duration { get; set; }
        internal List<Event> Events { get; }

        /// <summary>Adds the events whose time lies in (lastTime, time]; when time wrapped below lastTime, those up to the end first.</summary>
        internal void CollectEvents(float lastTime, float time, List<Event> fired)
        {
            if (lastTime > time)
            {
                foreach (var e in Events) if (e.Time > lastTime) fired.Add(e);
                lastTime = -1;
            }
            foreach (var e in Events) if (e.Time > lastTime && e.Time <= time) fired.Add(e);
        }
    }
}
