// Stand-in for the Spine runtime's posed skeleton (spine-csharp): Skeleton with its bones, slots
// (colour, attachment) and current skin, reset to the setup pose on demand.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Skeleton
    {
        Skin skin;

        public Skeleton(SkeletonData data)
        {
            Data = data;
            // Bones here keep only local X, Y and Rotation, with no parent link or world
            // transform, unlike spine-csharp's Bone, so nothing here computes world positions.
            foreach (var b in data.Bones) Bones.Add(new Bone(b));
            foreach (var s in data.Slots) Slots.Add(new Slot(s, Bones[s.BoneData.Index]));
            SetToSetupPose();
        }

        public SkeletonData Data { get; }
        public List<Bone> Bones { get; } = new List<Bone>();
        public List<Slot> Slots { get; } = new List<Slot>();
        public Skin Skin { get => skin; set => SetSkin(value); }

        /// <summary>
        /// A null name simply matches no slot here, while spine-csharp's FindSlot throws
        /// ArgumentNullException for it.
        /// </summary>
        public Slot FindSlot(string slotName) { return Slots.Find(s => s.Data.Name == slotName); }
        public int FindSlotIndex(string slotName) { return Slots.FindIndex(s => s.Data.Name == slotName); }

        public void SetSkin(string skinName)
        {
            var found = Data.FindSkin(skinName);
            if (found == null) throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
            SetSkin(found);
        }

        /// <summary>Slots showing the old skin's attachments switch to the new skin's; with no old skin, slots take their setup attachment from the new one.</summary>
        public void SetSkin(Skin newSkin)
        {
            if (newSkin == skin) return;
            if (newSkin != null)
            {
                if (skin != null) newSkin.AttachAll(this, skin);
                else
                    for (int i = 0; i < Slots.Count; i++)
                    {
                        var name = Slots[i].Data.AttachmentName;
                        var attachment = name == null ? null : newSkin.GetAttachment(i, name);
                        if (attachment != null) Slots[i].Attachment = attachment;
                    }
            }
            skin = newSkin;
        }

        /// <summary>Looks in the current skin, then in the data's default skin.</summary>
        public Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            var attachment = skin?.GetAttachment(slotIndex, attachmentName);
            return attachment ?? Data.DefaultSkin?.GetAttachment(slotIndex, attachmentName);
        }

        /// <summary>A null attachment name empties the slot.</summary>
        public void SetAttachment(string slotName, string attachmentName)
        {
            int index = FindSlotIndex(slotName);
            if (index < 0) throw new ArgumentException("Slot not found: " + slotName, nameof(slotName));
            Attachment attachment = null;
            if (attachmentName != null)
            {
                attachment = GetAttachment(index, attachmentName);
                if (attachment == null) throw new ArgumentException("Attachment not found: " + attachmentName + ", for slot: " + slotName, nameof(attachmentName));
            }
            Slots[index].Attachment = attachment;
        }

        public void SetToSetupPose()
        {
            SetBonesToSetupPose();
            SetSlotsToSetupPose();
        }

        public void SetBonesToSetupPose() { foreach (var b in Bones) b.SetToSetupPose(); }

        public void SetSlotsToSetupPose()
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                var slot = Slots[i];
                slot.SetToSetupPose();
                slot.Attachment = slot.Data.AttachmentName == null ? null : GetAttachment(i, slot.Data.AttachmentName);
            }
        }
    }

    public class Bone
    {
        public Bone(BoneData data) { Data = data; SetToSetupPose(); }
        public BoneData Data { get; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Rotation { get; set; }

        public void SetToSetupPose() { X = Data.X; Y = Data.Y; Rotation = Data.Rotation; }
    }

    public class Slot
    {
        public Slot(SlotData data, Bone bone) { Data = data; Bone = bone; SetToSetupPose(); }
        public SlotData Data { get; }
        public Bone Bone { get; }
        public float R { get; set; }
        public float G { get; set; }
        public float B { get; set; }
        public float A { get; set; }
        public Attachment Attachment { get; set; }

        /// <summary>
        /// Only the colour resets. spine-csharp's public Slot.SetToSetupPose also resets the
        /// attachment, which here only Skeleton.SetSlotsToSetupPose does.
        /// </summary>
        internal void SetToSetupPose() { R = Data.R; G = Data.G; B = Data.B; A = Data.A; }
    }
}
