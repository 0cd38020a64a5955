/*
 * Base component shared by the enemies. It holds a pool number, a side tag, and two Spine
 * skeletons: the main one and one on the "Bones" child. SetSkeletonAnimations resolves both
 * skeletons from `enemy`, so `enemy` has to be assigned first, and SetSkin needs both to be
 * resolved. SetSortingOrder combines the renderer's existing order with the pool number.
 */
using UnityEngine;

public class Opponent : MonoBehaviour
{

	// Properties
	public int poolNumber;
	public string side;

	// Components

	protected GameObject enemy;
	public Spine.Unity.SkeletonAnimation enemySkeleton;
	protected Spine.Unity.SkeletonAnimation enemyBonesSkeleton;

	public void SetSide ( string sideSent )
	{
		side = sideSent;
	}

	public void SetPoolNumber ( int poolNumberSent )
	{
		poolNumber = poolNumberSent;
	}

	protected void SetSortingOrder ( )
	{

		if( poolNumber == 0 )
			poolNumber = 1;

		if( poolNumber >= 100 )
			poolNumber += -100;

		int layerOrder = GetComponent<MeshRenderer> ().sortingOrder;
		// Example: a renderer order of 3 with poolNumber 105 reduces to 5, giving 3000 + 50 =
		// 3050. A poolNumber of 0 is treated as 1, giving 3010. Pool numbers of 1000 or more can
		// run past the next order's range.
		int sortingOrder = (layerOrder * 1000) + (poolNumber * 10);
		GetComponent<MeshRenderer> ().sortingOrder = sortingOrder;
	}

	public void SetSkeletonAnimations ( bool startLoopAnimation )
	{
		enemySkeleton = enemy.GetComponent<Spine.Unity.SkeletonAnimation> ();
		enemyBonesSkeleton = enemy.transform.Find ("Bones").GetComponent<Spine.Unity.SkeletonAnimation> ();
		if( startLoopAnimation ){
			// A random start time from 0 to 0.5 keeps looping instances out of phase.
			enemySkeleton.state.SetAnimation (0, "walking", true).Time = Random.Range (0f, 0.5f);
		}
	}

	protected void SetSkin ()
	{
		enemySkeleton.skeleton.SetSkin (Utils.SkinName (Utils.CurrentEpisode ()));
		enemyBonesSkeleton.skeleton.SetSkin (Utils.SkinName (Utils.CurrentEpisode ()));
		// The slots are reset to the setup pose after the skin changes so that the new skin's
		// attachments show.
		enemySkeleton.skeleton.SetSlotsToSetupPose ();
		enemyBonesSkeleton.skeleton.SetSlotsToSetupPose ();
	}

	// Use this for initialization
	void Start ()
	{		
		
	}
	
	// Update is called once per frame
	void Update ()
	{						

	}
	


 
}
