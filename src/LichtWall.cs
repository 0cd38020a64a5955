/*
 * Runs a timed light wall. On start it plays its sounds, caches the skeleton, the RayEndCollider
 * child and the Ray child's EyeRay, hooks two Spine callbacks, plays the opening animations and
 * schedules Deactivate after duration seconds. Spine events then switch the ray on and off, and
 * the Complete callback destroys the object once the closing animation has ended.
 */
using UnityEngine;
using Spine.Unity;

[RequireComponent(typeof(Collider2D))]
public class LichtWall : MonoBehaviour
{

#region SpineComponents
	SkeletonAnimation lichtwallSkeleton;
#endregion

#region Logic
	GameObject rayEnd;
	EyeRay ray;
	public float duration = 0.0f;

	bool lichtWallActivation = false;
#endregion

	//Funktion für das erscheinen der Wand in die Szene
	void Activate()
	{
		lichtwallSkeleton.state.SetAnimation(0, "wall start", false);
		// Queued to begin after "wall start" finishes and then loop; track 1 loops the wall body
		// on its own, so Deactivate can clear it without touching track 0.
		lichtwallSkeleton.state.AddAnimation(0, "eye move", true, 0.0f);
		lichtwallSkeleton.state.AddAnimation(1, "wall loop", true, 0.0f);
	}

	//Funktion für das verschwinden des LichtWall aus der Szene
	void Deactivate()
	{
		lichtwallSkeleton.state.SetAnimation(0, "wall end", false);
		// Moves the ray end back up by the same 800 units that the "start wall" event moved it
		// down, over the same 0.11 s.
		LeanTween.moveY(rayEnd, rayEnd.transform.position.y + 800.0f, 0.11f).setEase(LeanTweenType.easeInCubic);
		lichtwallSkeleton.state.ClearTrack(1);
		Utils.FSoundLoopStop("licht wall loop");
		Utils.FSound("licht wall end");
	}

	#region SpineCallbacks
	public void Rays(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if(e.ToString() == "start wall")
		{
			ray.enabled = true;
			LeanTween.moveY(rayEnd, rayEnd.transform.position.y - 800.0f, 0.11f).setEase(LeanTweenType.easeInCubic);
		}
		else if(e.ToString() == "end wall")
		{
			ray.enabled = false;
			ray.GetComponent<LineRenderer>().enabled = false;
		} 
	}

	public void Complete (Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// This fires for every completion on every track, including each loop of "eye move"; only
		// the finished "wall end" entry destroys the wall.
		if(state.GetCurrent(trackIndex).ToString() == "wall end")
		{
			Destroy(this.gameObject);
		}
	}
	#endregion

	void Start()
	{
		Utils.FSound("licht wall activation");
		Utils.FSoundLoopStart("licht wall loop");
		lichtwallSkeleton = GetComponent<SkeletonAnimation>();
		rayEnd = transform.Find("RayEndCollider").gameObject;
		ray = transform.Find("Ray").GetComponent<EyeRay>();
		lichtwallSkeleton.state.Event += Rays;
		lichtwallSkeleton.state.Complete += Complete;
		Activate();
		// duration is in seconds.
		Invoke("Deactivate", duration);

		if(Utils.CurrentLevelStage() == "5.2_1")
		{
			this.GetComponent<Renderer>().sortingLayerName = "Cutscene";
			ray.GetComponent<LineRenderer>().sortingLayerName = "Cutscene";
		}
	}

	void Update()
	{

	}
}
