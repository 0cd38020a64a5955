// Stand-in for Spine-Unity's components (pre-3.5 API; Spine not available here): SkeletonDataAsset, SkeletonRenderer,
// SkeletonAnimation (advances its AnimationState with the engine's time), BoneFollower and SkeletonUtility. Nothing is drawn.
using System;
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonDataAsset : ScriptableObject {
		[NonSerialized] SkeletonData skeletonData;

		/// <summary>The asset's skeleton data, shared by every skeleton made from it (blank until the host adds to it).</summary>
		public SkeletonData GetSkeletonData (bool quiet) {
			if (skeletonData == null) skeletonData = new SkeletonData { name = name };
			return skeletonData;
		}
	}

	public class SkeletonRenderer : MonoBehaviour {
		public SkeletonDataAsset skeletonDataAsset;
		[NonSerialized] Skeleton skeletonInstance;

		/// <summary>Made on first use (from whatever skeletonDataAsset holds then), so any script may use it from its own Awake.</summary>
		public Skeleton skeleton {
			get {
				if (skeletonInstance == null) Initialize(false);
				return skeletonInstance;
			}
		}

		/// <summary>Builds the skeleton (and state) from the data asset; a component without one gets a blank asset.</summary>
		public virtual void Initialize (bool overwrite) {
			if (skeletonInstance != null && !overwrite) return;
			if (skeletonDataAsset == null) {
				skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
				skeletonDataAsset.name = name;
			}
			skeletonInstance = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
		}
	}

	public class SkeletonAnimation : SkeletonRenderer {
		public float timeScale = 1;
		[NonSerialized] AnimationState stateInstance;

		public AnimationState state {
			get {
				if (stateInstance == null) Initialize(false);
				return stateInstance;
			}
		}

		public override void Initialize (bool overwrite) {
			base.Initialize(overwrite);
			if (stateInstance == null || overwrite) stateInstance = new AnimationState(skeleton.Data);
		}

		/// <summary>Each frame: the state advances by Time.deltaTime * timeScale, then raises the events passed.</summary>
		public virtual void Update () {
			state.Update(Time.deltaTime * timeScale);
			state.Apply(skeleton);
		}
	}

	/// <summary>Places its object on a bone of the skeleton each LateUpdate.</summary>
	public class BoneFollower : MonoBehaviour {
		public SkeletonRenderer skeletonRenderer;
		public string boneName;
		public bool followZPosition = true;
		public bool followBoneRotation = true;
		[NonSerialized] public Bone bone;

		/// <summary>Forgets the bone, so it is found again (on the current skeletonRenderer) at the next update.</summary>
		public void Reset () {
			bone = null;
		}

		void LateUpdate () {
			DoUpdate();
		}

		public void DoUpdate () {
			if (skeletonRenderer == null || string.IsNullOrEmpty(boneName)) return;
			Skeleton skeleton = skeletonRenderer.skeleton;
			if (bone == null || bone.skeleton != skeleton) bone = skeleton.FindBone(boneName);
			Transform skeletonTransform = skeletonRenderer.transform;
			if (transform.parent == skeletonTransform) {
				transform.localPosition = new Vector3(bone.WorldX, bone.WorldY, followZPosition ? 0f : transform.localPosition.z);
				if (followBoneRotation) transform.localRotation = Quaternion.Euler(0f, 0f, bone.WorldRotationX);
			} else {
				Vector3 position = skeletonTransform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0f));
				if (!followZPosition) position.z = transform.position.z;
				transform.position = position;
				if (followBoneRotation) transform.rotation = skeletonTransform.rotation * Quaternion.Euler(0f, 0f, bone.WorldRotationX);
			}
		}
	}

	/// <summary>Spine's bone-to-GameObject bridge; the game only finds and disables it.</summary>
	public class SkeletonUtility : MonoBehaviour {
	}
}
