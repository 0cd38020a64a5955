// Stand-in for the Spine runtime's Skeleton, Bone and Slot (Spine not available here): a posable skeleton that keeps
// what is set. Bones and slots the data does not have yet are made on demand by name.
using System;

namespace Spine {
	public class Skeleton {
		readonly SkeletonData data;
		public ExposedList<Bone> bones = new ExposedList<Bone>();
		public ExposedList<Slot> slots = new ExposedList<Slot>();
		public ExposedList<Slot> drawOrder = new ExposedList<Slot>();
		public Skin skin;
		public float r = 1, g = 1, b = 1, a = 1;
		public float x, y;

		public Skeleton (SkeletonData data) {
			if (data == null) throw new ArgumentNullException("data");
			this.data = data;
			Sync();
		}

		public SkeletonData Data { get { return data; } }

		/// <summary>Adds the bones and slots the data gained since (in setup pose, slots at the end of the draw order).</summary>
		void Sync () {
			while (bones.Count < data.bones.Count) {
				BoneData boneData = data.bones.Items[bones.Count];
				Bone parent = boneData.parent == null ? null : bones.Items[boneData.parent.index];
				bones.Add(new Bone(boneData, this, parent));
			}
			while (slots.Count < data.slots.Count) {
				SlotData slotData = data.slots.Items[slots.Count];
				var slot = new Slot(slotData, slotData.boneData == null ? null : bones.Items[slotData.boneData.index]);
				slots.Add(slot);
				drawOrder.Add(slot);
				slot.SetToSetupPose();
			}
		}

		public Bone FindBone (string boneName) {
			if (boneName == null) throw new ArgumentNullException("boneName");
			int index = data.EnsureBone(boneName).index;
			Sync();
			return bones.Items[index];
		}

		public Slot FindSlot (string slotName) {
			return slots.Items[FindSlotIndex(slotName)];
		}

		public int FindSlotIndex (string slotName) {
			if (slotName == null) throw new ArgumentNullException("slotName");
			int index = data.EnsureSlot(slotName).index;
			Sync();
			return index;
		}

		public void SetSkin (string skinName) {
			SetSkin(data.EnsureSkin(skinName));
		}

		/// <summary>As Spine: slots showing the old skin's attachments take the new skin's ones of the same name;
		/// with no old skin, slots take the new skin's attachment for their setup attachment name.</summary>
		public void SetSkin (Skin newSkin) {
			Sync();
			if (newSkin != null) {
				if (skin != null) {
					newSkin.AttachAll(this, skin);
				} else {
					for (int i = 0; i < slots.Count; i++) {
						string name = slots.Items[i].data.attachmentName;
						if (name == null) continue;
						Attachment attachment = newSkin.GetAttachment(i, name);
						if (attachment != null) slots.Items[i].attachment = attachment;
					}
				}
			}
			skin = newSkin;
		}

		/// <summary>The current skin's attachment, else the default skin's; one neither has is made blank.</summary>
		public Attachment GetAttachment (int slotIndex, string attachmentName) {
			if (attachmentName == null) throw new ArgumentNullException("attachmentName");
			Attachment attachment = skin == null ? null : skin.GetAttachment(slotIndex, attachmentName);
			if (attachment == null) attachment = data.defaultSkin.GetAttachment(slotIndex, attachmentName);
			return attachment ?? data.BlankAttachment(slotIndex, attachmentName);
		}

		public Attachment GetAttachment (string slotName, string attachmentName) {
			return GetAttachment(FindSlotIndex(slotName), attachmentName);
		}

		/// <summary>Shows the named attachment in the slot; null empties it.</summary>
		public void SetAttachment (string slotName, string attachmentName) {
			int index = FindSlotIndex(slotName);
			slots.Items[index].attachment = attachmentName == null ? null : GetAttachment(index, attachmentName);
		}

		public void SetToSetupPose () {
			SetBonesToSetupPose();
			SetSlotsToSetupPose();
		}

		public void SetBonesToSetupPose () {
			Sync();
			foreach (Bone bone in bones) bone.SetToSetupPose();
		}

		/// <summary>As Spine: refills the current draw order list with the slots in setup order, then resets each slot.</summary>
		public void SetSlotsToSetupPose () {
			Sync();
			drawOrder.Clear();
			foreach (Slot slot in slots) drawOrder.Add(slot);
			foreach (Slot slot in slots) slot.SetToSetupPose();
		}
	}

	public class Bone {
		public readonly BoneData data;
		public readonly Skeleton skeleton;
		public readonly Bone parent;
		public float x, y, rotation, scaleX, scaleY;

		public Bone (BoneData data, Skeleton skeleton, Bone parent) {
			this.data = data;
			this.skeleton = skeleton;
			this.parent = parent;
			SetToSetupPose();
		}

		public void SetToSetupPose () {
			x = data.x;
			y = data.y;
			rotation = data.rotation;
			scaleX = data.scaleX;
			scaleY = data.scaleY;
		}

		/// <summary>World values in the skeleton's space, from the current local values up the parent chain (degrees).</summary>
		public float WorldRotationX { get { return (parent == null ? 0f : parent.WorldRotationX) + rotation; } }
		public float WorldScaleX { get { return (parent == null ? 1f : parent.WorldScaleX) * scaleX; } }
		public float WorldScaleY { get { return (parent == null ? 1f : parent.WorldScaleY) * scaleY; } }

		public float WorldX {
			get {
				if (parent == null) return skeleton.x + x;
				double r = parent.WorldRotationX * Math.PI / 180.0;
				return parent.WorldX + (float)(x * parent.WorldScaleX * Math.Cos(r) - y * parent.WorldScaleY * Math.Sin(r));
			}
		}

		public float WorldY {
			get {
				if (parent == null) return skeleton.y + y;
				double r = parent.WorldRotationX * Math.PI / 180.0;
				return parent.WorldY + (float)(x * parent.WorldScaleX * Math.Sin(r) + y * parent.WorldScaleY * Math.Cos(r));
			}
		}

		public override string ToString () { return data.name; }
	}

	public class Slot {
		public readonly SlotData data;
		public readonly Bone bone;
		public float r, g, b, a;
		public Attachment attachment;

		public Slot (SlotData data, Bone bone) {
			this.data = data;
			this.bone = bone;
		}

		public void SetToSetupPose () {
			r = data.r;
			g = data.g;
			b = data.b;
			a = data.a;
			attachment = data.attachmentName == null ? null : bone.skeleton.GetAttachment(data.index, data.attachmentName);
		}

		public override string ToString () { return data.name; }
	}
}
