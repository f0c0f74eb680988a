// Stand-in for spine-unity's SkeletonDataAsset, SkeletonRenderer and SkeletonAnimation (global, as the game names them): the state runs each frame.
using Spine;
using UnityEngine;

public class SkeletonDataAsset : Object
{
	SkeletonData m_Data;
	public SkeletonData GetSkeletonData(bool quiet) { return m_Data ?? (m_Data = new SkeletonData()); }
}

namespace Spine.Unity
{
	[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		public Skeleton skeleton;
		public bool valid;

		protected virtual void Awake() { Initialize(false); }

		/// <summary>Makes the skeleton from the asset, with the initial skin; overwrite makes it again.</summary>
		public virtual void Initialize(bool overwrite)
		{
			if (valid && !overwrite)
				return;
			skeleton = skeletonDataAsset == null ? null : new Skeleton(skeletonDataAsset.GetSkeletonData(false));
			valid = skeleton != null;
			if (valid && !string.IsNullOrEmpty(initialSkinName))
				skeleton.SetSkin(initialSkinName);
		}
	}
}

public class SkeletonAnimation : Spine.Unity.SkeletonRenderer
{
	public Spine.AnimationState state;
	public float timeScale = 1f;

	public string AnimationName
	{
		get
		{
			TrackEntry entry = state?.GetCurrent(0);
			return entry?.Animation.Name;
		}
	}

	public override void Initialize(bool overwrite)
	{
		if (valid && !overwrite)
			return;
		base.Initialize(overwrite);
		state = valid ? new Spine.AnimationState(skeleton.Data) : null;
	}

	void Update() { state?.Update(Time.deltaTime * timeScale); }
}
