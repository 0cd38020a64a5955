// Stand-in for the Spine runtime's AnimationState and TrackEntry (pre-3.5 API; Spine not available here): tracks of
// queued animations that advance with the time they are given and raise Start, Complete, End and Event as Spine does.
// Animations count by their lengths and events, and move the bones the skeleton data keys for them.
using System;
using System.Collections.Generic;
using System.Text;

namespace Spine {
	public class AnimationState {
		public delegate void StartEndDelegate (AnimationState state, int trackIndex);
		public delegate void EventDelegate (AnimationState state, int trackIndex, Spine.Event e);
		public delegate void CompleteDelegate (AnimationState state, int trackIndex, int loopCount);

		public event StartEndDelegate Start;
		public event StartEndDelegate End;
		public event EventDelegate Event;
		public event CompleteDelegate Complete;

		readonly SkeletonData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();
		public float TimeScale = 1;

		public AnimationState (SkeletonData data) {
			if (data == null) throw new ArgumentNullException("data");
			this.data = data;
		}

		public SkeletonData Data { get { return data; } }

		public TrackEntry GetCurrent (int trackIndex) {
			return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		/// <summary>Replaces the track's animation (and drops its queue): End for the old entry, then Start.</summary>
		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) {
			var entry = new TrackEntry(data.FindAnimation(animationName), loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		/// <summary>Queues an animation on the track. A delay above 0 counts from the start of the entry before it;
		/// 0 or less is added to that entry's length (so 0 starts it when the one before completes).
		/// On an empty track it starts at once.</summary>
		public TrackEntry AddAnimation (int trackIndex, string animationName, bool loop, float delay) {
			var entry = new TrackEntry(data.FindAnimation(animationName), loop);
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null) {
				entry.Delay = 0;
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.next != null) last = last.next;
			last.next = entry;
			entry.Delay = delay <= 0 ? delay + last.EndTime : delay;
			return entry;
		}

		public void ClearTrack (int trackIndex) {
			TrackEntry current = GetCurrent(trackIndex);
			if (current == null) return;
			if (End != null) End(this, trackIndex);
			if (GetCurrent(trackIndex) == current) tracks[trackIndex] = null;
		}

		public void ClearTracks () {
			for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
			tracks.Clear();
		}

		/// <summary>Host/test API: raises an event on the track as the animation would.</summary>
		public void RaiseEvent (int trackIndex, string eventName, int intValue = 0) {
			var e = new Spine.Event(GetCurrent(trackIndex) == null ? 0f : GetCurrent(trackIndex).Time, data.EnsureEvent(eventName)) { Int = intValue };
			if (Event != null) Event(this, trackIndex, e);
		}

		void SetCurrent (int trackIndex, TrackEntry entry) {
			if (trackIndex < 0) throw new ArgumentOutOfRangeException("trackIndex");
			while (tracks.Count <= trackIndex) tracks.Add(null);
			TrackEntry current = tracks[trackIndex];
			if (current != null) {
				current.next = null;
				if (End != null) End(this, trackIndex);
			}
			tracks[trackIndex] = entry;
			if (Start != null) Start(this, trackIndex);
		}

		/// <summary>Advances every track: Complete at each loop end (or the end of a one-shot), the next queued entry once
		/// its delay has passed, and a finished one-shot with nothing queued cleared (End) the update after it completed.</summary>
		public void Update (float delta) {
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry current = tracks[i];
				if (current == null) continue;
				current.time += delta * current.TimeScale;
				float end = current.EndTime, last = current.lastTime, time = current.time;
				bool completed = current.Loop
					? end > 0 && Math.Floor(time / end) > Math.Floor(Math.Max(last, 0f) / end)
					: last < end && time >= end;
				if (completed) {
					int loopCount = end > 0 ? (int)(time / end) : 1;
					if (Complete != null) Complete(this, i, loopCount);
					if (GetCurrent(i) != current) continue; // a handler changed the track
				}
				TrackEntry next = current.next;
				if (next != null) {
					float nextTime = current.lastTime - next.Delay;
					if (nextTime >= 0) {
						next.time = nextTime;
						SetCurrent(i, next);
					}
				} else if (!current.Loop && current.lastTime >= end) {
					ClearTrack(i);
				}
			}
		}

		/// <summary>Poses the bones each track's animation moves, then raises Event for its events passed since the last apply.</summary>
		public void Apply (Skeleton skeleton) {
			var fired = new List<Spine.Event>();
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry current = tracks[i];
				if (current == null) continue;
				current.Animation.Apply(skeleton, current.time, current.Loop);
				fired.Clear();
				current.CollectEvents(fired);
				current.lastTime = current.time;
				foreach (Spine.Event e in fired) {
					if (Event != null) Event(this, i, e);
				}
			}
		}

		/// <summary>Names of the current animations joined by ", ", or "&lt;none&gt;".</summary>
		public override string ToString () {
			var buffer = new StringBuilder();
			foreach (TrackEntry entry in tracks) {
				if (entry == null) continue;
				if (buffer.Length > 0) buffer.Append(", ");
				buffer.Append(entry.ToString());
			}
			return buffer.Length == 0 ? "<none>" : buffer.ToString();
		}
	}

	public class TrackEntry {
		internal TrackEntry next;
		internal float time, lastTime = -1;
		public readonly Animation Animation;
		public bool Loop;
		public float TimeScale = 1;
		public float Delay;

		internal TrackEntry (Animation animation, bool loop) {
			Animation = animation;
			Loop = loop;
		}

		/// <summary>Seconds played (keeps growing over loops).</summary>
		public float Time { get { return time; } set { time = value; } }
		public float EndTime { get { return Animation.duration; } }

		/// <summary>The animation events between the last apply and now, counting every loop passed.</summary>
		internal void CollectEvents (List<Spine.Event> fired) {
			List<Spine.Event> events = Animation.events;
			if (events.Count == 0) return;
			float end = EndTime;
			if (!Loop || end <= 0) {
				float until = Math.Min(time, end);
				foreach (Spine.Event e in events) if (e.Time > lastTime && e.Time <= until) fired.Add(e);
				return;
			}
			int firstLoop = lastTime < 0 ? 0 : (int)Math.Floor(lastTime / end), lastLoop = (int)Math.Floor(time / end);
			for (int loop = firstLoop; loop <= lastLoop; loop++) {
				foreach (Spine.Event e in events) {
					float at = e.Time + loop * end;
					if (at > lastTime && at <= time) fired.Add(e);
				}
			}
		}

		public override string ToString () { return Animation.name; }
	}
}
