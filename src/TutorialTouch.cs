using UnityEngine;
using System.Collections;
using Spine.Unity;
using Spine;

/// <summary>
/// Touch overlay that shows the name and usage text for a newly learned power, with finger
/// gestures, and closes on a tap.
/// </summary>
public class TutorialTouch : MonoBehaviour {
	
	private SkeletonAnimation fingerLeftSkeleton;
	private SkeletonAnimation fingerRightSkeleton;
	private SkeletonAnimation frameSkeleton;
	private GameObject fingerLeft;
	private GameObject fingerRight;
	private GameObject frame;
	private GameObject howToUse;
	private GameObject powerName;
	private GameObject confirmation;
	private bool closeTutorialEnabled;
	private bool multiplikationLearned;
	private Vector3 fingerLeftStartPosition;

	// Use this for initialization
	void Start () {
		// Every Find here depends on the child names in the prefab. A renamed child makes Find
		// return null and Start fails.
		fingerLeft = transform.Find("FingerLeft").gameObject;
		fingerRight = transform.Find("FingerRight").gameObject;
		fingerLeftSkeleton = fingerLeft.transform.Find("FingerLeftAnimation").GetComponent<SkeletonAnimation>();
		fingerRightSkeleton = fingerRight.transform.Find("FingerRightAnimation").GetComponent<SkeletonAnimation>();
		frame = transform.Find("Frame").gameObject;
		powerName = frame.transform.Find("PowerName").gameObject;
		howToUse = frame.transform.Find("HowToUse").gameObject;
		confirmation = frame.transform.Find("ConfirmationTap").gameObject;
		frameSkeleton = frame.transform.Find("TutorialFrameAnimation").GetComponent<SkeletonAnimation>();
		// Captured before SetStartView, which moves the left finger back to this position after
		// the single-tap branch has moved it.
		fingerLeftStartPosition = fingerLeft.transform.localPosition;
		SetStartView();
		SetStartViewRelativeCamera();
	}

	private void SetStartViewRelativeCamera()
	{
		transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, transform.position.z);
		float cameraSizeMultiplier = Camera.main.GetComponent<CameraScript>().GetCameraSizeMultiplier(Utils.CurrentLevelStage());
		// Scales the current scale rather than a stored base, so each call would compound. It is
		// only called once, from Start.
		transform.localScale = new Vector3(transform.localScale.x * cameraSizeMultiplier, transform.localScale.y * cameraSizeMultiplier, transform.localScale.z);
		transform.rotation = Camera.main.transform.rotation;
	}

	private void SetStartView()
	{
		fingerLeft.SetActive(false);
		fingerRight.SetActive(false);
		frame.SetActive(false);
		powerName.SetActive(false);
		howToUse.SetActive(false);
		confirmation.SetActive(false);
		// Set before the frame is deactivated, so the next activation starts from this pose.
		frameSkeleton.state.SetAnimation(0, "before start tutorial", false);
		frameSkeleton.gameObject.SetActive(false);
		// Hide fingers behind tutorial
		fingerLeftSkeleton.skeleton.a = 1.0f;
		// Alpha is restored to 1 because CloseFingers tweens it down to 0.
		fingerRightSkeleton.skeleton.a = 1.0f;
		fingerLeft.SetActive(false);
		fingerRight.SetActive(false);
		// Reset to startposition
		fingerLeft.transform.localPosition = fingerLeftStartPosition;
	}

	public IEnumerator LearnNewPower(string powerToLearnName)
	{
		yield return null; // Wait one frame to initialise the spine animations.
		yield return new WaitForSeconds(0.5f);
		// First show the frame with the info about the power
		string localsKey = "txt_" + powerToLearnName + "Name";
		powerName.GetComponent<LocalizedText>().RequestLocalization(localsKey);
		string localsActivationKey = powerToLearnName + "_activation";
		howToUse.GetComponent<LocalizedText>().RequestLocalization(localsActivationKey);
		// ShowInfo is not awaited, so PowerLearned runs in the same frame the frame appears.
		StartCoroutine(ShowInfo(powerToLearnName));
		PM.Instance.PowerLearned(powerToLearnName);
	}

	// This will close the tutorial frame with the info about the power.
	private IEnumerator CloseInfo()
	{
		// Cleared before the first yield, so Update's repeated calls while the finger stays down
		// start only one close.
		closeTutorialEnabled = false;
		StartCoroutine(CloseFingers(false));
		Utils.TextMeshFadeBasic(powerName,1f,0f,0.5f);
		Utils.TextMeshFadeBasic(howToUse,1f,0f,0.5f);
		Utils.TextMeshFadeBasic(confirmation,1f,0f,0.5f);
		yield return new WaitForSeconds(0.5f);
		// The text fades take 0.5 s to finish before the frame's end animation starts.
		frameSkeleton.state.SetAnimation(0, "end tutorial", false);
		yield return new WaitForSeconds(1f);
		// End the tutorial mode
		GM.Instance.stopTutorial();
		SetStartView();
		// The root object must carry a StageManager.
		transform.root.GetComponent<StageManager>().ShowLearnPowerLogic();
	}

	// Displays the frame with info about the new power in the tutorial.
	private IEnumerator ShowInfo(string powerToLearnName)
	{
		// Show the frame
		frame.SetActive(true);
		frameSkeleton.gameObject.SetActive(true);
		frameSkeleton.state.SetAnimation(0, "start tutorial", false);
		frameSkeleton.state.AddAnimation(0, "loop tutorial", true, 0f);
		// Timeline from here: name at 0.3 s, fingers and usage text at 0.6 s, then the tap prompt
		// at 1.9 s. Taps before that are ignored.
		yield return new WaitForSeconds(0.3f);
		// Show the name of the power
		powerName.SetActive(true);
		Utils.TextMeshFadeBasic(powerName,0f,1f,0.5f);
		yield return new WaitForSeconds(0.3f);
		// Show finger animation to teach the player how to use the power.
		StartCoroutine(ShowFingers(powerToLearnName, 0f));
		// Show the text with instructions on how to use the new power.
		howToUse.SetActive(true);
		Utils.TextMeshFadeBasic(howToUse,0f,1f,0.5f);
		yield return new WaitForSeconds(1.3f);
		// Show the text "Tap to Proceed"
		confirmation.SetActive(true);
		Utils.TextMeshFadeBasic(confirmation,0f,1f,0.5f);
		closeTutorialEnabled = true;
	}

	// Plays the animation with fingers for all power types. 
	public IEnumerator ShowFingers(string powerToLearn, float delay)
	{
		yield return new WaitForSeconds(delay);
		// Names must match exactly. Any other name shows no fingers. Track 0 holds the gesture and
		// track 1 layers the fade-in over it.
		if(powerToLearn == "LichtHammer") // Double tap
		{
			fingerLeft.SetActive(true);
			fingerLeftSkeleton.state.SetAnimation(0, "touch", true);
			fingerLeftSkeleton.state.SetAnimation(1, "finger fade in", false);

			fingerRight.SetActive(true);
			fingerRightSkeleton.state.SetAnimation(0, "touch", true);
			fingerRightSkeleton.state.SetAnimation(1, "finger fade in", false);
		}
		else if(powerToLearn == "Multiplikation") // Tap and pinch
		{
			StartCoroutine(MultiplikationLearnRoutine());
		}
		else if(powerToLearn == "LichtGun") // Tap and tap and hold
		{
			fingerLeft.SetActive(true);
			fingerLeftSkeleton.state.SetAnimation(0, "touch", false);
			fingerLeftSkeleton.state.AddAnimation(0, "touch aim", false, 0);
			fingerLeftSkeleton.state.SetAnimation(1, "finger fade in", false);
			// This handler stays attached and keeps restarting the loop until CloseFingers removes
			// it.
			fingerLeftSkeleton.state.Complete += TouchAimComplete;
			
			fingerRight.SetActive(true);
			fingerRightSkeleton.state.SetAnimation(0, "touch", false);
			fingerRightSkeleton.state.AddAnimation(1, "finger fade in", false, 0);
		}
		else if (powerToLearn == "LichtRay" || powerToLearn == "LichtColumn" || powerToLearn == "LichtRein") // "Sweeping" whole screen
		{
			fingerLeft.SetActive(true);
			if(powerToLearn == "LichtRay") // Left to right
			{
				fingerLeftSkeleton.state.SetAnimation(0, "swipe right", true);
			}
			else if (powerToLearn == "LichtColumn") // Bottom to top
			{
				fingerLeftSkeleton.state.SetAnimation(0, "swipe up", true);
			}
			else if (powerToLearn == "LichtRein") // Top to bottom
			{
				fingerLeftSkeleton.state.SetAnimation(0, "swipe down", true);
			}
			fingerLeftSkeleton.state.SetAnimation(1, "finger fade in", false);
		}
		else if (powerToLearn == "LichtOrb" || powerToLearn == "LichtPunkte" || powerToLearn == "SuperHeiss" || powerToLearn == "LichtWall") // Single tap on player
		{
			fingerLeft.SetActive(true);
			// Moves the left finger to the marker's position. SetStartView moves it back.
			fingerLeft.transform.localPosition = transform.Find("FingerLeftTapPlayerPower").transform.localPosition;
			fingerLeftSkeleton.state.SetAnimation(0, "touch", true);
			fingerLeftSkeleton.state.SetAnimation(1, "finger fade in", false);
		}
	}

	// Aim animation event
	private void TouchAimComplete(AnimationState state, int trackIndex, int loopCount)
	{
		// Complete fires for every track and every animation, so only the end of "touch aim"
		// restarts the loop.
		if(state.GetCurrent(trackIndex).ToString() == "touch aim")
		{
			// Do these both at the same time to not screw up syncro
			fingerLeftSkeleton.state.SetAnimation(0, "touch", false);
			fingerLeftSkeleton.state.AddAnimation(0, "touch aim", false, 0);
			fingerRightSkeleton.state.SetAnimation(0, "touch", false);
		}
	}

	private IEnumerator MultiplikationLearnRoutine()
	{
		fingerRight.SetActive(true);
		fingerRightSkeleton.state.SetAnimation(0, "touch aim", false);
		fingerRightSkeleton.state.SetAnimation(1, "finger fade in", false);
		
		fingerLeft.SetActive(true);
		fingerLeftSkeleton.state.SetAnimation(0, "before touch", false);
		fingerLeftSkeleton.state.SetAnimation(1, "finger fade in", false);
		
		// Durations are read from the right finger's skeleton data and also used to time the left
		// finger. FindAnimation returns null for an unknown name.
		float beforeFadeTime = fingerRightSkeleton.skeletonDataAsset.GetSkeletonData(true).FindAnimation("before finger fade").duration;

		float fadeTime = fingerRightSkeleton.skeletonDataAsset.GetSkeletonData(true).FindAnimation("finger fade in").duration;
		float touchAimTime = fingerRightSkeleton.skeletonDataAsset.GetSkeletonData(true).FindAnimation("touch aim").duration;
		yield return new WaitForSeconds(touchAimTime);
		fingerLeftSkeleton.state.SetAnimation(0, "touch", false);
		fingerRightSkeleton.state.SetAnimation(0, "touch", false);
		fingerRightSkeleton.state.AddAnimation(0, "touch aim", false, 0);
		float touchTime = fingerRightSkeleton.skeletonDataAsset.GetSkeletonData(true).FindAnimation("touch").duration;
		yield return new WaitForSeconds(touchTime + touchAimTime);
		fingerLeftSkeleton.state.SetAnimation(0, "touch", false);
		fingerRightSkeleton.state.SetAnimation(0, "touch", false);
		yield return new WaitForSeconds(touchTime);
		StartCoroutine(CloseFingers(false)); // Fade out after being idle 6 seconds (or 6 sec+2*tap gesture)
		// The repeat check runs 6 s after the fade-out starts.
		Invoke("RepeatMultiplikationLearn", 6f);
	}

	private void RepeatMultiplikationLearn()
	{
		// A pending Invoke still fires after the power is learned, but it does nothing.
		if(!multiplikationLearned)
		{
			FingerAlpha(1f);
			StartCoroutine(MultiplikationLearnRoutine());
		}
	}

	public void MultiplikationIsLearned()
	{
		multiplikationLearned = true;
	}

	// Fade out the fingers
	public IEnumerator CloseFingers(bool withSetStartView)
	{
		// The time the fingers need to fade out before new animation
		float fingersAlphaTime = 0.5f;
		TweenFingersAlpha(1f, 0f, fingersAlphaTime);
		fingerLeftSkeleton.state.Complete -= TouchAimComplete;
		yield return new WaitForSeconds(fingersAlphaTime);
		// Resetting the bones and the pose makes the next gesture start from "before finger fade".
		// With false, the alpha stays at 0 until SetStartView runs.
		fingerLeftSkeleton.skeleton.SetBonesToSetupPose();
		fingerRightSkeleton.skeleton.SetBonesToSetupPose();
		fingerLeftSkeleton.state.SetAnimation(0, "before finger fade", false);
		fingerRightSkeleton.state.SetAnimation(0, "before finger fade", false);
		if(withSetStartView)
		{
			yield return new WaitForSeconds(1.0f);
			SetStartView();
		}
	}

	// Change alpha of ALL fingers at once so they stay in sync.
	public void TweenFingersAlpha(float fromAlpha, float toAlpha, float time)
	{
		// Drives both skeletons through one callback, so their alpha can never differ.
		LeanTween.value(gameObject, FingerAlpha, fromAlpha, toAlpha, time);
	}

	private void FingerAlpha(float amount)
	{
		fingerLeftSkeleton.skeleton.a = amount;
		fingerRightSkeleton.skeleton.a = amount;
	}

	// Show a tutorial for the aiming of the light gun after killing the target 2 times.
	public IEnumerator TutorialAim(float delay)
	{
		yield return new WaitForSeconds(delay);
		fingerRight.SetActive(true);
		fingerRightSkeleton.state.SetAnimation(0, "touch aim", true);
		fingerRightSkeleton.state.SetAnimation(1, "finger fade in", false);
	}

	// Closes the tutorial by touching the screen.
	void Update()
	{
		// Any touch counts, not only a new one, so a finger that is already down closes the
		// tutorial as soon as closing is enabled.
		if(closeTutorialEnabled && Input.touchCount > 0)
		{
			StartCoroutine(CloseInfo());
		}
	}

}
