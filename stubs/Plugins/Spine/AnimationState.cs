// Stand-in for the Spine runtime's AnimationState and TrackEntry: the animation playing on each track, its time, and its events.
using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// SetAnimation replaces a track's entry, padding lower tracks with null. Update raises the
	/// events each entry crosses and Complete for each end reached, a non-looping entry only in its
	/// first pass.
	/// </summary>
	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

		public event TrackEntryEventDelegate Event;
		readonly SkeletonData m_Data;
		readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

		public AnimationState(SkeletonData data) { m_Data = data; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			while (m_Tracks.Count <= trackIndex)
				m_Tracks.Add(null);
			return m_Tracks[trackIndex] = new TrackEntry { Animation = m_Data.FindAnimation(animationName), Loop = loop };
		}
		public TrackEntry GetCurrent(int trackIndex) { return trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null; }

		/// <summary>Moves each track on: the events passed are raised, and Complete each time the animation reaches its end.</summary>
		public void Update(float delta)
		{
			foreach (TrackEntry entry in m_Tracks.ToArray())
			{
				if (entry == null)
					continue;
				float duration = System.Math.Max(entry.Animation.Duration, 1e-4f), before = entry.TrackTime, after = before + delta;
				entry.TrackTime = after;
				int first = (int)(before / duration), last = entry.Loop ? (int)(after / duration) : 0;
				for (int n = first; n <= last; n++)
					foreach (Event e in entry.Animation.Events)
						if (before < n * duration + e.Time && n * duration + e.Time <= after)
							Event?.Invoke(entry, e);
				int completed = entry.Loop ? last - first : before < duration && after >= duration ? 1 : 0;
				for (int i = 0; i < completed; i++)
					entry.RaiseComplete();
			}
		}
	}

	public class TrackEntry
	{
		public Animation Animation;
		public bool Loop;
		public float TrackTime;
		public event AnimationState.TrackEntryDelegate Complete;
		internal void RaiseComplete() { Complete?.Invoke(this); }
	}
}
