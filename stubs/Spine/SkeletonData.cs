// Stand-in for the Spine runtime's setup data (Spine not available here): SkeletonData, BoneData, SlotData, Skin,
// attachments, animations and events. A blank data set grows the bones, slots, skins and animations asked of it;
// the host or a test gives animation lengths/events, bone moves, slot setup attachments and skin attachments with
// AddAnimation, AddBoneMotion, AddSlot and AddSkinAttachments.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spine {
	public class SkeletonData {
		public const float DefaultAnimationDuration = 1f;

		public string name;
		public ExposedList<BoneData> bones = new ExposedList<BoneData>();
		public ExposedList<SlotData> slots = new ExposedList<SlotData>();
		public ExposedList<Skin> skins = new ExposedList<Skin>();
		public Skin defaultSkin;
		public ExposedList<EventData> events = new ExposedList<EventData>();
		public ExposedList<Animation> animations = new ExposedList<Animation>();
		readonly Dictionary<string, Attachment> blankAttachments = new Dictionary<string, Attachment>();

		public SkeletonData () {
			defaultSkin = new Skin("default");
			skins.Add(defaultSkin);
		}

		public Skin DefaultSkin { get { return defaultSkin; } }

		public BoneData FindBone (string boneName) {
			foreach (BoneData bone in bones) if (bone.name == boneName) return bone;
			return null;
		}

		public SlotData FindSlot (string slotName) {
			foreach (SlotData slot in slots) if (slot.name == slotName) return slot;
			return null;
		}

		public Skin FindSkin (string skinName) {
			foreach (Skin skin in skins) if (skin.name == skinName) return skin;
			return null;
		}

		public EventData FindEvent (string eventName) {
			foreach (EventData e in events) if (e.name == eventName) return e;
			return null;
		}

		/// <summary>The named animation; one this data does not know is made with the default length and no events.</summary>
		public Animation FindAnimation (string animationName) {
			if (animationName == null) throw new ArgumentNullException("animationName");
			foreach (Animation a in animations) if (a.name == animationName) return a;
			return AddAnimation(animationName, DefaultAnimationDuration);
		}

		/// <summary>Host/test API: declares an animation's length and the events it fires (time in seconds from its start).</summary>
		public Animation AddAnimation (string animationName, float duration, params (float time, string name, int intValue)[] animationEvents) {
			var animation = new Animation(animationName, duration);
			foreach (var e in animationEvents.OrderBy(e => e.time)) // stable: same-time events keep their order
				animation.events.Add(new Event(e.time, EnsureEvent(e.name)) { Int = e.intValue });
			for (int i = 0; i < animations.Count; i++) {
				if (animations.Items[i].name == animationName) { animations.Items[i] = animation; return animation; }
			}
			animations.Add(animation);
			return animation;
		}

		/// <summary>Host/test API: keys a bone's move in an animation, as offsets from the bone's setup position at times in
		/// seconds from the animation's start (straight between keys, held before the first and after the last).</summary>
		public void AddBoneMotion (string animationName, string boneName, params (float time, float x, float y)[] keys) {
			FindAnimation(animationName).timelines.Add(new TranslateTimeline(EnsureBone(boneName), keys));
		}

		/// <summary>Host/test API: declares a slot, the attachment it shows in the setup pose and the attachments the default skin has for it.</summary>
		public SlotData AddSlot (string slotName, string setupAttachment = null, params string[] defaultSkinAttachments) {
			SlotData slot = EnsureSlot(slotName);
			slot.attachmentName = setupAttachment;
			foreach (string attachmentName in defaultSkinAttachments) defaultSkin.AddAttachment(slot.index, attachmentName, new RegionAttachment(attachmentName));
			return slot;
		}

		/// <summary>Host/test API: gives the named skin (made if missing) attachments for a slot.</summary>
		public Skin AddSkinAttachments (string skinName, string slotName, params string[] attachmentNames) {
			Skin skin = EnsureSkin(skinName);
			int slotIndex = EnsureSlot(slotName).index;
			foreach (string attachmentName in attachmentNames) skin.AddAttachment(slotIndex, attachmentName, new RegionAttachment(attachmentName));
			return skin;
		}

		internal BoneData EnsureBone (string boneName) {
			BoneData bone = FindBone(boneName);
			if (bone == null) {
				bone = new BoneData(bones.Count, boneName, null);
				bones.Add(bone);
			}
			return bone;
		}

		internal SlotData EnsureSlot (string slotName) {
			SlotData slot = FindSlot(slotName);
			if (slot == null) {
				slot = new SlotData(slots.Count, slotName, EnsureBone("root"));
				slots.Add(slot);
			}
			return slot;
		}

		internal Skin EnsureSkin (string skinName) {
			Skin skin = FindSkin(skinName);
			if (skin == null) {
				skin = new Skin(skinName);
				skins.Add(skin);
			}
			return skin;
		}

		internal EventData EnsureEvent (string eventName) {
			EventData e = FindEvent(eventName);
			if (e == null) {
				e = new EventData(eventName);
				events.Add(e);
			}
			return e;
		}

		/// <summary>An attachment no skin has: made once per slot and name, so a blank skeleton shows whatever it is asked to.</summary>
		internal Attachment BlankAttachment (int slotIndex, string attachmentName) {
			string key = slotIndex + "/" + attachmentName;
			Attachment attachment;
			if (!blankAttachments.TryGetValue(key, out attachment)) {
				attachment = new RegionAttachment(attachmentName);
				blankAttachments[key] = attachment;
			}
			return attachment;
		}

		public override string ToString () { return name ?? base.ToString(); }
	}

	public class BoneData {
		public readonly int index;
		public readonly string name;
		public readonly BoneData parent;
		public float x, y, rotation, scaleX = 1, scaleY = 1;

		public BoneData (int index, string name, BoneData parent) {
			this.index = index;
			this.name = name;
			this.parent = parent;
		}

		public override string ToString () { return name; }
	}

	public class SlotData {
		public readonly int index;
		public readonly string name;
		public readonly BoneData boneData;
		public float r = 1, g = 1, b = 1, a = 1;
		public string attachmentName;

		public SlotData (int index, string name, BoneData boneData) {
			this.index = index;
			this.name = name;
			this.boneData = boneData;
		}

		public override string ToString () { return name; }
	}

	public class Skin {
		public readonly string name;
		readonly List<KeyValuePair<int, Attachment>> attachments = new List<KeyValuePair<int, Attachment>>();

		public Skin (string name) {
			if (name == null) throw new ArgumentNullException("name");
			this.name = name;
		}

		public void AddAttachment (int slotIndex, string attachmentName, Attachment attachment) {
			for (int i = 0; i < attachments.Count; i++) {
				if (attachments[i].Key == slotIndex && attachments[i].Value.name == attachmentName) {
					attachments[i] = new KeyValuePair<int, Attachment>(slotIndex, attachment);
					return;
				}
			}
			attachments.Add(new KeyValuePair<int, Attachment>(slotIndex, attachment));
		}

		public Attachment GetAttachment (int slotIndex, string attachmentName) {
			foreach (var entry in attachments) if (entry.Key == slotIndex && entry.Value.name == attachmentName) return entry.Value;
			return null;
		}

		/// <summary>Adds the names of this skin's attachments for the slot to the list, in the order they were added.</summary>
		public void FindNamesForSlot (int slotIndex, List<string> names) {
			if (names == null) throw new ArgumentNullException("names");
			foreach (var entry in attachments) if (entry.Key == slotIndex) names.Add(entry.Value.name);
		}

		/// <summary>Skeleton.SetSkin: slots showing an attachment of the old skin take this skin's one of the same name.</summary>
		internal void AttachAll (Skeleton skeleton, Skin oldSkin) {
			foreach (var entry in oldSkin.attachments) {
				if (entry.Key >= skeleton.slots.Count) continue;
				Slot slot = skeleton.slots.Items[entry.Key];
				if (slot.attachment != entry.Value) continue;
				Attachment attachment = GetAttachment(entry.Key, entry.Value.name);
				if (attachment != null) slot.attachment = attachment;
			}
		}

		public override string ToString () { return name; }
	}

	public abstract class Attachment {
		public readonly string name;

		protected Attachment (string name) {
			if (name == null) throw new ArgumentNullException("name");
			this.name = name;
		}

		public override string ToString () { return name; }
	}

	public class RegionAttachment : Attachment {
		public RegionAttachment (string name) : base(name) { }
	}

	public class EventData {
		public readonly string name;
		public int Int;

		public EventData (string name) {
			if (name == null) throw new ArgumentNullException("name");
			this.name = name;
		}

		public override string ToString () { return name; }
	}

	public class Event {
		public readonly EventData Data;
		public readonly float Time;
		public int Int;

		public Event (float time, EventData data) {
			if (data == null) throw new ArgumentNullException("data");
			Time = time;
			Data = data;
			Int = data.Int;
		}

		public override string ToString () { return Data.name; }
	}

	public class Animation {
		public readonly string name;
		public float duration;
		/// <summary>The events the animation fires, sorted by time.</summary>
		internal readonly List<Event> events = new List<Event>();
		/// <summary>The bones the animation moves.</summary>
		internal readonly List<TranslateTimeline> timelines = new List<TranslateTimeline>();

		public Animation (string name, float duration) {
			if (name == null) throw new ArgumentNullException("name");
			this.name = name;
			this.duration = duration;
		}

		/// <summary>Poses the bones the animation moves as they are at the time (a looping animation's time wraps at its end).</summary>
		internal void Apply (Skeleton skeleton, float time, bool loop) {
			if (loop && duration > 0) time %= duration;
			foreach (TranslateTimeline timeline in timelines) timeline.Apply(skeleton, time);
		}

		public override string ToString () { return name; }
	}

	/// <summary>A bone's move: its position is the setup position plus the offset keyed at the time.</summary>
	internal class TranslateTimeline {
		readonly BoneData bone;
		readonly (float time, float x, float y)[] frames;

		internal TranslateTimeline (BoneData bone, (float time, float x, float y)[] frames) {
			this.bone = bone;
			this.frames = frames;
		}

		internal void Apply (Skeleton skeleton, float time) {
			int i = 0;
			while (i < frames.Length - 1 && frames[i + 1].time <= time) i++;
			float x = frames[i].x, y = frames[i].y;
			if (i < frames.Length - 1 && time > frames[i].time) {
				float p = (time - frames[i].time) / (frames[i + 1].time - frames[i].time);
				x += (frames[i + 1].x - x) * p;
				y += (frames[i + 1].y - y) * p;
			}
			Bone b = skeleton.FindBone(bone.name);
			b.x = bone.x + x;
			b.y = bone.y + y;
		}
	}
}
