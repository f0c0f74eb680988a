// Stand-in for the Spine runtime's data (SkeletonData, Skin, Animation, Event, Skeleton, Bone): blank, as the art is not here (see SkeletonData).
using System.Collections.Generic;

namespace Spine
{
	public class ExposedList<T> : List<T>
	{
		public T[] Items { get { return ToArray(); } }
	}

	/// <summary>A blank skeleton's data: every skin and animation asked for exists and lasts BlankDuration; as in the game's art, an
	/// attack animation ("Atk...", "Skill...") strikes once, with an "attack" event at its middle, and the others have no events.</summary>
	public class SkeletonData
	{
		public const float BlankDuration = 1f;
		static readonly EventData Attack = new EventData { Name = "attack" };
		public ExposedList<Skin> skins = new ExposedList<Skin> { new Skin("default") };
		public ExposedList<Animation> animations = new ExposedList<Animation>();

		public Skin FindSkin(string skinName) { return Find(skins, s => s.Name == skinName, () => new Skin(skinName)); }
		public Animation FindAnimation(string animationName) { return Find(animations, a => a.Name == animationName, () => Blank(animationName)); }
		static Animation Blank(string name)
		{
			var animation = new Animation(name, BlankDuration);
			if (name.StartsWith("Atk") || name.StartsWith("Skill"))
				animation.Events.Add(new Event { Data = Attack, Time = BlankDuration / 2 });
			return animation;
		}
		static T Find<T>(List<T> list, System.Predicate<T> match, System.Func<T> make) where T : class
		{
			T found = list.Find(match);
			if (found == null)
				list.Add(found = make());
			return found;
		}
	}

	public class Skin
	{
		public readonly string Name;
		public Skin(string name) { Name = name; }
		public override string ToString() { return Name; }
	}

	public class Animation
	{
		public readonly string Name;
		public float Duration;
		public readonly List<Event> Events = new List<Event>();
		public Animation(string name, float duration) { Name = name; Duration = duration; }
	}

	public class EventData
	{
		public string Name;
	}

	public class Event
	{
		public EventData Data;
		public float Time;
		public float Float;
		public string String;
	}

	public class Bone
	{
		public float WorldX, WorldY;
	}

	public class Skeleton
	{
		public readonly SkeletonData Data;
		public bool FlipX;

		public Skeleton(SkeletonData data) { Data = data; }
		public void SetSkin(string skinName) { Data.FindSkin(skinName); }
		/// <summary>None: a blank skeleton has no bones.</summary>
		public Bone FindBone(string boneName) { return null; }
	}
}
