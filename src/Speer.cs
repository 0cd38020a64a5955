/*
 * Drives the player's spear every frame: it turns touch or gamepad input into a limited, smoothed
 * aim angle, poses the torso, hand and palm bones to match, and while the throw input is held
 * grows a launch speed from the hold time and lays pooled markers along the resulting parabola. On
 * release it starts the throw animation and, after a delay, spawns a projectile carrying a copy of
 * the flight values. Update runs SpeerTouchUpdate, which gates on game state, tracks fingers, and
 * fires the three power slots from multi-finger taps, defence-area taps and fast swipes before
 * aiming and side flipping. Spine callbacks registered in Start re-enable throwing when the spear
 * reappears and end the no-licht lockout. Time-slowing powers share superHeissMultiplier with the
 * throw timings so delays and animation speeds stay in step with Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Spine;
using Spine.Unity;
using InControl;
using UnityEngine.UI;

public class Speer : MonoBehaviour {

	public float 							fireRate;
	/// <summary>
	/// Player skeleton animation speed during a throw; Releasing multiplies it by
	/// superHeissMultiplier.
	/// </summary>
	public float							throwingTimescale;
	/// <summary>
	/// Delay between starting the throw animation and spawning the projectile; CreateBullet divides
	/// it by superHeissMultiplier before waiting.
	/// </summary>
	public float 							releaseTime;


	/// <summary>
	/// Cleared by Releasing when a throw starts and set again by End once the new-spear animation
	/// finishes, so the next throw waits for the spear to return to the hand.
	/// </summary>
	public bool								canRelease;
	/// <summary>
	/// Hold-time minimums: markers appear after minStretchTimeTrajectory and a throw counts after
	/// minStretchTimeRelease. Start lowers the release minimum to the trajectory minimum if it is
	/// larger, so whenever markers are shown the hold is long enough to throw.
	/// </summary>
	public float							minStretchTimeRelease;
	public float							minStretchTimeTrajectory;


	/// <summary>
	/// Last smoothed angle applied to the spear in degrees; SpeerAngle lerps from it toward
	/// angleInHandDesired, which accumulates raw input.
	/// </summary>
	private float							angleInHandLast;
	private float							angleInHandDesired;
	/// <summary>
	/// Lerp factor applied once per SpeerAngle call: 1 snaps straight to the input, smaller values
	/// make the spear trail behind it.
	/// </summary>
	public float							smoothnessParameter;
	public BulletMovement					bulletPrefab;
	private bool							stretchStarted;
	/// <summary>
	/// Time.time when the throw input went down; Stretching subtracts it to get stretchTime.
	/// </summary>
	private float							stretchTimeStart;
	private float							stretchTime;
	public Vector2 							aimDirection;
	private float 							angle;
	private float							angleInHand;
	private float							angleTan;
	private float							angleCos;
	/// <summary>
	/// Quadratic term of the flight curve y = angleTan*x + motion_b*x^2, set to
	/// -gravity/(2*v^2*cos^2); it is negative for positive gravity, so the curve bends downward.
	/// </summary>
	private float							motion_b;
	/// <summary>
	/// World position of SpeerAim, refreshed each playing frame by SetTrajectoryStartPoint; markers
	/// and projectiles both measure their curve from this point.
	/// </summary>
	private float 							StartPointX;
	private float 							StartPointY;
	private float 							CurveX;
	private float 							CurveY;
	public float							maxVelocity = 150f;
	public float							mltVelocity = 200f;
	private float							velocity;
	public float 							gravity = 10f;
	/// <summary>
	/// Horizontal spacing between markers, 0.4 times the horizontal speed; marker i sits at x = i *
	/// trajectoryDistance.
	/// </summary>
	private float 							trajectoryDistance;
	private float							spearDirection;
	public int 								trajectoryLength;
	public GameObject						trajectoryPoint;
	/// <summary>
	/// Pooled marker objects. Indices 0 and 1 are never shown or moved, so a pool of length 2
	/// displays nothing.
	/// </summary>
	private List<GameObject>				trajectory;
	private SkeletonAnimation				playerSkeleton;
	private SkeletonAnimation				lichtspeerSkeleton;
	private SkeletonAnimation				playerSkeletonAim;
	private GameObject						player;
	GameObject								speerAim;
	public GameObject						laserShield;
	public GameObject						shield;
	/// <summary>
	/// Set when the spear collapses after a throw or on death; UnCollapse or the moveStage branch
	/// clear it.
	/// </summary>
	private bool							isCollapsed = false;
	private CameraScript					screen;
	private float							desiredTorsoZ;
	private float							desiredHandZ;
	private float							desiredPalmZ;
	private bool							superHeiss = false;
	/// <summary>
	/// Finger ids in touch-down order, kept while those fingers stay down; index 0 is used as the
	/// aiming finger and index 1 as the second finger for swipes.
	/// </summary>
	private List<int>						fingerIds = new List<int>();
	public List<BulletMovement>				bulletList = new List<BulletMovement>();
	private bool							lichtGun = false;
	/// <summary>
	/// 1 normally and 3 during SuperHeiss; waits are divided by it and animation speeds multiplied
	/// by it so they hold their real-time pace while Time.timeScale is lowered.
	/// </summary>
	private float							superHeissMultiplier;
	private Vector2							aimDirectionPatriot;
	private float							timeLichtGunStart;
	public float							lichtGunAccuracyError;
	public float							lichtGunBulletDelay;
	public BulletMovement					lastBullet;
	private bool							onlyOnce = false;
	public bool								noLicht = false;
	public bool								levelStartAnimation = false;

	public float							thresholdMouseX;
	public float							thresholdPadX;
	private float							sensitivityMouseY;
	private float							sensitivityPadY;

	private Collider2D						defenceCollider;
	/// <summary>
	/// Layer mask containing only the defence collider's layer, used by TouchDefencePower's overlap
	/// test.
	/// </summary>
	private int								touchMask;

	[HideInInspector]
	public bool								leftSideLooking;
	[HideInInspector]
	public bool								disableSpeerChanges;
	[HideInInspector]
	public bool								leftSideLookingLast;

	private float							lastTouchPositionY;
	private float							lastMousePositionY;
	/// <summary>
	/// Read once in Start; selects which swipe direction CheckSwipePower and
	/// CheckSwipePowerSecondFinger watch.
	/// </summary>
	private PM.UberPowers					uberPower;




	/// <summary>
	/// Hides the shown markers from index 2 upward and clears trajectoryPhase, which the two-finger
	/// and swipe power checks require to be false.
	/// </summary>
	public void 		DestroyTrajectory() {
		trajectoryPhase = false;
		for (int i = 2; i < trajectory.Count; i++) {
			trajectory [i].SetActive(false);
		}
	}

	/// <summary>
	/// Places markers on the projectile parabola and turns each one along the curve's slope
	/// 2*motion_b*x + angleTan. For example, with velocity 150, angle 0 and gravity 10, motion_b is
	/// about -0.000222 and spacing is 60, so marker 2 lands at x 120, y about -3.2, tilted slightly
	/// downward.
	/// </summary>
	private void 		SetTrajectory() {
		for (int i = 2; i < trajectory.Count; i++) {
			trajectory [i].SetActive(true);
			CurveX = i * trajectoryDistance;
			CurveY = angleTan * CurveX + motion_b * Mathf.Pow (CurveX, 2f);
			spearDirection = 2 * motion_b * CurveX + angleTan;

			trajectory [i].transform.position = new Vector3 (StartPointX, StartPointY, 0f) + new Vector3(CurveX, CurveY, 0f);
			if (!leftSideLooking) {
				// 57.29578 converts radians to degrees; on the left side the marker is turned 180
				// degrees about Y, so its Z angle is mirrored to 360 minus the slope angle.
				trajectory [i].transform.eulerAngles = new Vector3 (0f, 0f, Mathf.Atan (spearDirection) * 57.29578f);
			} else {
				trajectory [i].transform.eulerAngles = new Vector3 (0f, 180f, 360 - Mathf.Atan (spearDirection) * 57.29578f);
			}
		}
	}

	private void 		EnableReleasing() {
		canRelease = true;
	}

	private void	 	DisableReleasing() {
		canRelease = false;
	}

	/// <summary>
	/// Ends slow motion by restoring both the global time scale and the shared multiplier.
	/// </summary>
	private void 		NormalTimeScale() {
		Time.timeScale = 1f;
		superHeissMultiplier = 1f;
	}




	/// <summary>
	/// Started by Releasing with the aim values passed in as copies, so aiming after the release
	/// does not alter this shot. WaitForSeconds counts scaled time: under SuperHeiss a releaseTime
	/// of 0.3 becomes 0.1 scaled seconds, which is 0.3 real seconds at timeScale 1/3. It spawns
	/// only if the game is still in a play state.
	/// </summary>
	private IEnumerator CreateBullet(float releaseTime, Vector2 aimDirection, float velocity, float angle, float angleCos, float angleTan, float motion_b, float StartPointX, float StartPointY, bool leftSideLooking) {
		yield return new WaitForSeconds(releaseTime / superHeissMultiplier);
		if (GM.Instance.getState () == GM.States.play || GM.Instance.getState () == GM.States.conditionalPlay) {
			// The hand spear is hidden while the projectile flies; End shows it again after the
			// new-spear animation.
			GetComponent<Renderer> ().enabled = false;
			BulletMovement bullet = Instantiate (bulletPrefab, transform.position, Quaternion.Euler (0f, (leftSideLooking ? -180 : 0), 10f));
			bullet.t = releaseTime * 3f;
			bullet.aimDirection = aimDirection;
			bullet.velocity = velocity;
			bullet.angleCos = angleCos;
			bullet.angleTan = angleTan;
			bullet.motion_b = motion_b;
			bullet.StartPointX = StartPointX;
			bullet.StartPointY = StartPointY;
			bullet.isClone = false;
			bullet.gravity = gravity;
			bullet.state = "flight";
			bullet.leftSide = leftSideLooking ? true : false;

			// UsePowerAttack applies Multiplikation or LichtHammer to this projectile.
			lastBullet = bullet;

			player.GetComponent<Player>().bullets.Add(bullet.gameObject);
			bulletList.Add(bullet.GetComponent<BulletMovement>());

			// One frame later the hide is repeated, only in the plain play state.
			yield return 0;
			if (GM.Instance.getState () == GM.States.play) {
				GetComponent<Renderer> ().enabled = false;
			}
		}
	}

	/// <summary>
	/// Called repeatedly through InvokeRepeating from LichtGunStart. It reads the current fields
	/// instead of a copy, so each shot follows the aim at the moment it fires, always at
	/// maxVelocity; isClone is true, and UsePowerAttack skips clones.
	/// </summary>
	private void CreateLichtGunBullet() {
		BulletMovement bullet = Instantiate (bulletPrefab, transform.position, Quaternion.Euler (0f, 0f, angleInHand));
		bullet.aimDirection = aimDirection;
		bullet.velocity = maxVelocity;
		bullet.angleCos = angleCos;
		bullet.angleTan = angleTan;
		bullet.motion_b = motion_b;
		bullet.StartPointX = StartPointX;
		bullet.StartPointY = StartPointY;
		bullet.isClone = true;
		bullet.gravity = gravity;
		bullet.state = "flight";
		bullet.leftSide = leftSideLooking ? true : false;
		bullet.lichtGun = true;

		player.GetComponent<Player>().bullets.Add(bullet.gameObject);
	}




	/// <summary>
	/// Converts vertical finger movement in pixels to degrees. For example, a 20 px drag at
	/// sensitivity 5 gives 20 * 5 * 0.025 = 2.5 degrees.
	/// </summary>
	private float 		TouchAngle(Vector2 touchDeltaPosition) {
		float angleStretched = 0.025f;

		float angle = touchDeltaPosition.y * ControllerManager.Instance.GetSensitivityTouch() * angleStretched;
		return angle;
	}

	/// <summary>
	/// Appends every finger that touched down this frame, so fingerIds keeps touch-down order.
	/// </summary>
	private void 		AddFinger() {
		foreach (Touch touch in Input.touches) {
			if (touch.phase == TouchPhase.Began) {
				fingerIds.Add(touch.fingerId);
			}
		}
	}

	/// <summary>
	/// Drops ended or cancelled fingers. With one touch or none, it also zeroes the second-finger
	/// positions so the next second-finger delta starts from the zero sentinel.
	/// </summary>
	private void 		RemoveFinger() {
		if (Input.touches.Length > 0) {
			foreach (Touch touch in Input.touches) {
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					int idx = fingerIds.FindIndex(f => f == touch.fingerId);
					if (idx > -1) {
						fingerIds.RemoveAt(idx);
					}
				}
			}
		}

		if (Input.touches.Length <= 1) {
			lastTouchPositionSecondFinger = Vector2.zero;
			currTouchPositionSecondFinger = Vector2.zero;
		}
	}

	/// <summary>
	/// Returns the touch whose id is fingerIds[0], falling back to the first entry of
	/// Input.touches. Callers reach it only when at least one touch exists, because the fallback
	/// indexes touches[0].
	/// </summary>
	private Touch 		GetFirstTouch() {
		if (fingerIds.Count > 0) {
			foreach (Touch touch in Input.touches) {
				if (touch.fingerId == fingerIds [0]) {
					return touch;
				}
			}
		}
		return Input.touches [0];
	}

	/// <summary>
	/// Returns zero when no tracked second finger is present and also resets its last position, so
	/// SpeerTouchUpdate computes a zero delta for it.
	/// </summary>
	private Vector2 	GetSecondTouchPosition() {
		if (fingerIds.Count > 1) {
			foreach (Touch touch in Input.touches) {
				if (touch.fingerId == fingerIds [1]) {
					return touch.position;
				}
			}
		}
		lastTouchPositionSecondFinger = Vector2.zero;
		return Vector2.zero;
	}
	

	/// <summary>
	/// Updates the facing side and aim angle from touch or stick input, clamps the angle relative
	/// to the body, smooths it, then rotates the spear and its aim follower.
	/// </summary>
	private void 		SpeerAngle(Vector2 touchDeltaPosition) {
		if (!ControllerManager.Instance.getPad ()) {
			if (GM.Instance.getPlayerPlace () == GM.PlayerPlaces.Left) {
				leftSideLooking = false;
			} else if (GM.Instance.getPlayerPlace () == GM.PlayerPlaces.Right) {
				leftSideLooking = true;
			} else if (GM.Instance.getPlayerPlace () == GM.PlayerPlaces.Middle && Input.touchCount > 0) {
				if (!leftSideLooking) {
					if (Camera.main.ScreenToWorldPoint (GetFirstTouch ().position).x < player.transform.position.x) {
						leftSideLooking = true;
					}
				} else {
					if (Camera.main.ScreenToWorldPoint (GetFirstTouch ().position).x > player.transform.position.x) {
						leftSideLooking = false;
					}
				}
			}

			// Touch aims by adding the vertical drag of the first finger.
			angleInHandDesired += TouchAngle(touchDeltaPosition);
		} else {
			if (GM.Instance.getPlayerPlace () == GM.PlayerPlaces.Left) {
				leftSideLooking = false;
			}
			if (GM.Instance.getPlayerPlace () == GM.PlayerPlaces.Right) {
				leftSideLooking = true;
			} else if (GM.Instance.getPlayerPlace () == GM.PlayerPlaces.Middle) {
				// The stick must pass beyond ±thresholdPadX to flip, so small stick motion near
				// the center leaves the side unchanged.
				if (InputManager.ActiveDevice.LeftStickX.Value < -thresholdPadX && !leftSideLooking) {
					leftSideLooking = true;
				} else if (InputManager.ActiveDevice.LeftStickX.Value > thresholdPadX && leftSideLooking) {
					leftSideLooking = false;
				}

				player.transform.localRotation = leftSideLooking ? Quaternion.Euler (0f, -180f, player.transform.localEulerAngles.z) : Quaternion.Euler (0f, 0f, player.transform.localEulerAngles.z);
			}

			// Multiplying by deltaTime*60 keeps the turn rate per second the same at any frame
			// rate; at 60 fps each frame adds stick * sensitivityPadY.
			angleInHandDesired += InputManager.ActiveDevice.LeftStickY.Value * sensitivityPadY * Time.deltaTime * 60;
		}
		
		angleInHandDesired = Utils.NormalizedRotation(angleInHandDesired);
		// ang is the desired angle relative to the body, checked against bands of 0-360. With the
		// body at 0, a desired 100 lies between mxAngle and 180 and is clamped to 89 (or 65),
		// while 200 lies in the 180-325 band and is set to 325, which is 35 below horizontal.
		float ang = Utils.NormalizedRotation(angleInHandDesired - Utils.NormalizedRotation(playerSkeleton.transform.eulerAngles.z));
		int mxAngle = Utils.CurrentLevelStage() == "3.1_2" || Utils.CurrentLevelStage() == "5.1_2" || Utils.CurrentLevelStage() == "5.2_3" ? 65 : 89;
		if (ang > mxAngle && ang < 180) {
			angleInHandDesired = Utils.NormalizedRotation(mxAngle + Utils.NormalizedRotation(playerSkeleton.transform.eulerAngles.z));
		} else if (ang >= 180 && ang < 325) {
			angleInHandDesired = Utils.NormalizedRotation(325 + Utils.NormalizedRotation(playerSkeleton.transform.eulerAngles.z));
		}



		// These steps keep the lerp on the short way across 0/360. For example, last 350 and
		// desired 10 turn last into -10, so the lerp runs -10 to 10 instead of sweeping back
		// through 180; last 10 and desired 350 turn desired into -10.
		if (angleInHandLast >= 180 && angleInHandDesired < 180) {
			angleInHandLast -= 360;
		}
		if (angleInHandLast <= 180 && angleInHandDesired > 180) {
			angleInHandDesired -= 360;
		}

		angleInHand = Mathf.Lerp (angleInHandLast, angleInHandDesired, smoothnessParameter);

		if (lichtGun) {
			// The random jitter is stored in angleInHandLast, so it also carries into the next
			// frame's smoothing.
			angleInHand = angleInHand + Random.Range (-lichtGunAccuracyError, lichtGunAccuracyError);
		}

		transform.eulerAngles = new Vector3 (0f, -player.transform.eulerAngles.y, angleInHand);
		// The aim follower takes the spear's Y and angle, which keeps the trajectory start point
		// at the spear's tip pose.
		speerAim.transform.eulerAngles = new Vector3 (0f, transform.eulerAngles.y, angleInHand);

		angleInHandLast = angleInHand;
	}

	/// <summary>
	/// Spreads the spear angle over three bones. Up to 20 degrees (or 270 and above) the torso
	/// takes it all; from 20 to 40 the torso stays at 20 and the hand takes the excess, so 30 adds
	/// 10 to the hand's base value; from 40 to 60 the palm takes the excess; from 60 to 90 all
	/// three are capped. Angles from 90 to 270 match no band and keep the previous values.
	/// </summary>
	private void		TorsoAngle() {
		if (GM.Instance.getState () == GM.States.play || GM.Instance.getState () == GM.States.conditionalPlay) {			//choosing angle of the torso bone
			float playerAngle = Utils.NormalizedRotation (playerSkeleton.transform.eulerAngles.z);
			float speerAngle = transform.localEulerAngles.z;
			if ((speerAngle > -90 && speerAngle < 20) || speerAngle >= 270) {
				desiredTorsoZ = speerAngle;
				desiredHandZ = 122.24f;
				desiredPalmZ = -32.84f;
			} else if (speerAngle >= 20 && speerAngle < 40) {
				desiredTorsoZ = 20;
				desiredHandZ = speerAngle + 122.24f - 20;
				desiredPalmZ = -32.84f;
			} else if (speerAngle >= 40 && speerAngle < 60) {
				desiredTorsoZ = 20;
				desiredHandZ = 122.24f + 20f;
				desiredPalmZ = speerAngle - 32.84f - 40f;
			} else if (speerAngle >= 60 && speerAngle < 90) {
				desiredTorsoZ = 20;
				desiredHandZ = 122.24f + 20f;
				desiredPalmZ = -32.84f + 20f;
			}

			// Bones on the player skeleton are written directly only when its state reports no
			// animation, so they do not fight a playing clip; the aim skeleton is always written.
			if (playerSkeleton.state.ToString() == "<none>") {
				playerSkeleton.skeleton.FindBone ("bone2").rotation = desiredTorsoZ;
				playerSkeleton.skeleton.FindBone ("bone4").rotation = desiredHandZ;
				playerSkeleton.skeleton.FindBone ("bone6").rotation = desiredPalmZ;
			}
			playerSkeletonAim.skeleton.FindBone ("bone2").rotation = desiredTorsoZ;
			playerSkeletonAim.skeleton.FindBone ("bone4").rotation = desiredHandZ;
			playerSkeletonAim.skeleton.FindBone ("bone6").rotation = desiredPalmZ;
		}
	}




	/// <summary>
	/// In touch mode this is true only when every current touch began this frame, so adding a
	/// finger while another is held does not start a new press.
	/// </summary>
	private bool 		WasPressed() {
		if (ControllerManager.Instance.getPad ()) {
			return Input.GetButtonDown ("Stretch") ||
					InputManager.ActiveDevice.Action1.WasPressed ||
					InputManager.ActiveDevice.RightTrigger.WasPressed ||
					InputManager.ActiveDevice.RightBumper.WasPressed;
		} else {
			bool firstTouch = false;
			if (Input.touchCount > 0) {
				firstTouch = true;
				foreach (Touch touch in Input.touches) {
					if (touch.phase != TouchPhase.Began) {
						firstTouch = false;
					}
				}
			}
			return firstTouch;
		}
	}
	
	private bool 		IsPressed() {
		if (ControllerManager.Instance.getPad ()) {
			return Input.GetButton ("Stretch") ||
					InputManager.ActiveDevice.Action1.IsPressed ||
					InputManager.ActiveDevice.RightTrigger.IsPressed ||
					InputManager.ActiveDevice.RightBumper.IsPressed;
		} else {
			return Input.touchCount > 0;
		}
	}
	
	private bool 		WasReleased() {
		if (ControllerManager.Instance.getPad ()) {
			return Input.GetButtonUp ("Stretch") ||
					InputManager.ActiveDevice.Action1.WasReleased ||
					InputManager.ActiveDevice.RightTrigger.WasReleased ||
					InputManager.ActiveDevice.RightBumper.WasReleased;
		} else {
			// In touch mode this is true on every frame with no touches, not only on the lift
			// frame; SpeerAiming therefore guards the throw with stretchStarted, and
			// ReleaseFingers runs on idle frames.
			return Input.touchCount == 0;
		}
	}

	private void 		SetTrajectoryStartPoint() {
		StartPointX 		= speerAim.transform.position.x;
		StartPointY 		= speerAim.transform.position.y;
	}

	/// <summary>
	/// Speed grows as sqrt(0.9*t)*mltVelocity and is capped at maxVelocity. With the defaults 200
	/// and 150, a 0.1 s hold gives 60, and the cap is reached at t = 0.625 s; SuperHeiss triples t
	/// so the charge keeps real-time pace in slow motion.
	/// </summary>
	private void 		Stretching() {
		// On the left side the angle is mirrored about the vertical, so an in-hand 30 becomes 150
		// degrees; its negative cosine makes trajectoryDistance negative and the markers run to
		// the left.
		angle = (leftSideLooking ? (-angleInHand + 180) : angleInHand) * Mathf.Deg2Rad;
		stretchTime = Time.time - stretchTimeStart;
		if (GM.Instance.getSuperHeiss ()) {
			stretchTime *= 3f;
		}
		velocity = Mathf.Sqrt (0.9f * stretchTime) * mltVelocity;
		if (velocity > maxVelocity) {
			velocity = maxVelocity;
		}

		if (lichtGun) {
			velocity = maxVelocity;
		}	


		// && binds before ||, so the LichtGun draws markers regardless of speed or hold time.
		if (velocity > 0 && stretchTime >= minStretchTimeTrajectory || lichtGun == true) {
			angleCos = Mathf.Cos (angle);
			angleTan = Mathf.Tan (angle);
			motion_b = -1.0f * gravity / (2f * Mathf.Pow (velocity, 2f) * Mathf.Pow (angleCos, 2f));
			trajectoryDistance = velocity * angleCos * 0.4f;
			SetTrajectory();
			trajectoryPhase = true;
		}
	}

	/// <summary>
	/// Fills the flight values at full speed when the gun starts, only while angle is still exactly
	/// 0.
	/// </summary>
	private void		SetLichtGunParameters() {
		if (angle == 0) {
			velocity = maxVelocity;
			angle = (leftSideLooking ? (-angleInHand + 180) : angleInHand) * Mathf.Deg2Rad;
			angleCos = Mathf.Cos (angle);
			angleTan = Mathf.Tan (angle);
			motion_b = -1.0f * gravity / (2f * Mathf.Pow (velocity, 2f) * Mathf.Pow (angleCos, 2f));
			trajectoryDistance = velocity * angleCos * 0.4f;
			SetTrajectoryStartPoint();
		}
	}

	/// <summary>
	/// Starts the low or high throw, queues the matching new-spear animation and schedules the
	/// projectile, or plays the no-licht sound when a throw is not allowed yet or the hold was too
	/// short.
	/// </summary>
	private void 		Releasing() {

		if (GM.Instance.getSuperHeiss ()) {
			fireRate *= 0.333f;
		}

		if (canRelease == true && stretchTime >= minStretchTimeRelease) {
			DisableReleasing();
			playerSkeleton.timeScale = throwingTimescale * superHeissMultiplier;
			// Spear angles below 45 degrees use the low throw animation; everything else uses the
			// high one.
			if (transform.localEulerAngles.z < 45f) {
				playerSkeleton.state.SetAnimation (0, "throwing", false);
				playerSkeleton.state.AddAnimation (0, "new speer", false, 0f);
			} else {
				playerSkeleton.state.SetAnimation (0, "throwing high", false);
				playerSkeleton.state.AddAnimation (0, "new speer high", false, 0f);
			}
			StartCoroutine(CreateBullet(releaseTime, aimDirection, velocity, angle, angleCos, angleTan, motion_b, StartPointX, StartPointY, leftSideLooking));
			isCollapsed = true;
			// Invoke counts scaled time, so under slow motion the collapse lasts longer in real
			// time.
			Invoke ("UnCollapse", 0.667f);
		} else {
			Utils.FSound ("no licht");
		}

	}

	private void			ReleasingLichtGun() {
		if (Utils.Ready (lichtGunBulletDelay)) {
			CreateLichtGunBullet();
		}
	}

	/// <summary>
	/// While a touch power is being performed, aiming and charging are skipped but release handling
	/// still runs. Aiming also stops at timeScale 0.1 or below, which LichtRein sets.
	/// </summary>
	private void		SpeerAiming(Vector2 touchDeltaPosition) {
		if (!touchPowerSwipe && !touchPowerTwoFingers && !touchPowerDefence) {
			if (Time.timeScale > 0.1f) {
				SpeerAngle(touchDeltaPosition);
				TorsoAngle();
			}
			
			
			if (WasPressed())
			{
				stretchTimeStart = Time.time;
				stretchStarted = true;
			}	
			
			if ((IsPressed() && stretchStarted == true) || lichtGun) {
				Stretching();
			}
		}

		if (WasReleased())
		{
			// A LichtGun release does not throw, because its bullets come from InvokeRepeating
			// instead.
			if (stretchStarted && velocity > 0 && !lichtGun) {
				Releasing();
			}

			ReleaseFingers (true);
		}
	}

	/// <summary>
	/// Resets charge, touch tracking and swipe sums. Passing false keeps the power flags, so the
	/// fingers that triggered a power cannot aim until the next full release.
	/// </summary>
	public void ReleaseFingers(bool withResetTouchPower) {
		DestroyTrajectory ();
		lastTouchPosition = Vector2.zero;
		touchStarted = false;
		stretchTime = 0f;
		stretchStarted = false;

		swipeDelta = 0f;
		swipeDeltaSecondFinger = 0f;
		if (withResetTouchPower) {
			touchPowerSwipe = false;
			touchPowerTwoFingers = false;
			touchPowerDefence = false;
		}
	}


	//Powerups-------------------------------------------------------
	private bool		touchPowerSwipe;
	/// <summary>
	/// Set when a swipe, two-finger tap or defence tap is in progress; each blocks aiming in
	/// SpeerAiming until ReleaseFingers(true).
	/// </summary>
	private bool		touchPowerTwoFingers;
	private bool		touchPowerDefence;

	/// <summary>
	/// Slows time to 0.1 and disables the player's kill colliders while the rain spawns. The wait
	/// of 0.6*0.1 = 0.06 scaled seconds lasts 0.6 real seconds at that scale; afterward it restores
	/// either SuperHeiss speed or normal time.
	/// </summary>
	private IEnumerator	LichtRein() {
		Utils.FSound ("licht rain activation");
		player.GetComponent<Player> ().ActivateKillColliders (false);
		Camera.main.GetComponent<CameraScript> ().LichtReinShader (true);
		Time.timeScale = 0.1f;


		GameObject lichtRein = Instantiate (lichtreinPrefab, Camera.main.transform.Find ("OffScreenColliders/LichtReinSpawnPoint").position, lichtreinPrefab.transform.rotation);
		lichtRein.name = "LichtRein";
		lichtRein.transform.SetParent (null);
		lichtRein.transform.Find ("LichtReinParticles").GetComponent<LichtReinCollisionSystem> ().enabled = true;

		float colliderMovementTime = 0.6f;
		yield return new WaitForSeconds (colliderMovementTime * Time.timeScale);

		Camera.main.GetComponent<CameraScript> ().LichtReinShader (false);

		player.GetComponent<Player> ().ActivateKillColliders (true);
		if (GM.Instance.getSuperHeiss ()) {
			superHeissMultiplier = 3f;
			Time.timeScale = 1f / superHeissMultiplier;
		} else {
			Time.timeScale = 1f;
		}
	}

	/// <summary>
	/// Divides the current time scale by 3 and speeds both skeletons by 3 so their animations keep
	/// real-time pace. Level -1 gives a fixed 0.3, level 0 is read as level 1, and other levels
	/// take a quarter of the shop duration.
	/// </summary>
	public void			SuperHeiss(int powerLevel) {
		Utils.FSound ("super heiss");
		AudioManager.Instance.GetComponent<MusicManager> ().SuperHeissFilter ("in");

		superHeissMultiplier = 3f;
		Time.timeScale /= superHeissMultiplier;

		float duration = 0f;
		if (powerLevel == -1) {
			duration = 0.3f;							//non-durational activation
		} else {
			if (powerLevel == 0) {
				powerLevel = 1;
			}
			duration = PM.Instance.powerupShop["SuperHeiss"]["level"][powerLevel.ToString()]["duration"].AsFloat / 4f;
		}

		playerSkeleton.timeScale = playerSkeleton.timeScale * superHeissMultiplier;
		lichtspeerSkeleton.timeScale = lichtspeerSkeleton.timeScale * superHeissMultiplier;
		Camera.main.gameObject.GetComponent<MotionBlur> ().enabled = true;

		GM.Instance.onSuperHeiss ();

		StartCoroutine (EndSuperHeiss (duration));
	}
	/// <summary>
	/// Ends the effect only if SuperHeiss is still on, since the moveStage branch of
	/// SpeerTouchUpdate may have switched it off first.
	/// </summary>
	public IEnumerator 	EndSuperHeiss(float duration) {
		yield return new WaitForSeconds (duration);
		if (GM.Instance.getSuperHeiss ()) {
			AudioManager.Instance.GetComponent<MusicManager> ().SuperHeissFilter ("out");
			Camera.main.gameObject.GetComponent<MotionBlur> ().enabled = false;
			GM.Instance.offSuperHeiss ();
			NormalTimeScale();
		}
	}

	/// <summary>
	/// Stops the repeating shots. If nothing is held, charge and touch state are reset; otherwise a
	/// held finger carries on into a normal stretch.
	/// </summary>
	private void 		LichtGunEnd() {
		lichtGun = false;
		lichtspeerSkeleton.state.SetAnimation (0, "bullet gun end", false);
		CancelInvoke ("CreateLichtGunBullet");
		if (!IsPressed ()) {
			ReleaseFingers (true);
		}
	}

	/// <summary>
	/// Empties the list and creates fresh hidden markers under the TrajectoryStart object found two
	/// levels up; they keep the prefab scale unless ScaleTrajectory runs afterward.
	/// </summary>
	private void			PoolTrajectory(int lenghtOfTrajectory) {
		trajectory.Clear ();
		for (int i = 0; i < lenghtOfTrajectory; i++) {
			GameObject point = Instantiate (trajectoryPoint);
			point.SetActive (false);
			point.transform.parent = gameObject.transform.parent.parent.Find ("TrajectoryStart");
			trajectory.Add (point);
		}
	}

	private void 		UnCollapse() {
		isCollapsed = false;
	}

	/// <summary>
	/// Spine end callback. When the new-spear animation ends, the spear expands, is shown again and
	/// may be thrown; when level start ends, the levelStartAnimation gate on aiming is lifted as
	/// well.
	/// </summary>
	public void 		End(Spine.AnimationState state, int trackIndex) {
		string animName = state.GetCurrent (trackIndex).ToString();
		if (animName == "new speer" || animName == "new speer high") {
			lichtspeerSkeleton.timeScale = 2f * superHeissMultiplier;						//Speed of eLicht Appearing!
			lichtspeerSkeleton.state.SetAnimation (0, "expand", false);
			gameObject.GetComponent<MeshRenderer>().enabled = true;
			canRelease = true;
		} else if (animName == "level start") {
			canRelease = true;
			levelStartAnimation = false;
		}
	}

	//noLicht System---------------
	public void StartNoLicht(Spine.AnimationState state, int trackIndex) {
		// The lockout flag is set when the before-nolicht clip actually starts, not when NoLicht
		// queues it.
		if (state.GetCurrent (trackIndex).ToString () == "before nolicht") {
			noLicht = true;
		}
	}

	/// <summary>
	/// When after-nolicht completes, the lockout is lifted through RestoreNoLicht.
	/// </summary>
	public void CompleteNoLicht(Spine.AnimationState state, int trackIndex, int loopCount) {
		string animName = state.GetCurrent (trackIndex).ToString ();
		if (animName == "after nolicht") {
			RestoreNoLicht ();
		}
	}

	/// <summary>
	/// Zeroing velocity and stretchStarted keeps a charge begun before the lockout from throwing on
	/// the next release.
	/// </summary>
	public void RestoreNoLicht() {
		Camera.main.GetComponent<CameraScript>().DisableMissShader();
		canRelease = true;
		noLicht = false;
		stretchStarted = false;
		velocity = 0f;
	}

	/// <summary>
	/// Queues before, loop and after clips. If already locked out, it restarts from the loop, which
	/// extends the lockout without replaying the intro.
	/// </summary>
	public void NoLicht(string type) {
		DestroyTrajectory ();
		playerSkeleton.timeScale = 1f * superHeissMultiplier;
		if (!noLicht) {
			playerSkeleton.state.SetAnimation (0, "before nolicht", false);
			playerSkeleton.state.AddAnimation (0, "loop nolicht", false, 0f);
			playerSkeleton.state.AddAnimation (0, "after nolicht", false, 0f);
		} else {
			playerSkeleton.state.SetAnimation (0, "loop nolicht", false);
			playerSkeleton.state.AddAnimation (0, "loop nolicht", false, 0f);
			playerSkeleton.state.AddAnimation (0, "after nolicht", false, 0f);
		}

		AM.Instance.IncreaseNoLichtData (type);
	}


	/// <summary>
	/// Reacts to spear on and off events in the player's clips, except on death or while
	/// disableSpeerChanges is set; during level start only the spear-on event is honored.
	/// </summary>
	void 				SpeerEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		if (GM.Instance.getState () != GM.States.death && disableSpeerChanges == false && state.ToString () != "level start") {
			if (e.ToString () == "speer on") {
				GetComponent<MeshRenderer> ().enabled = true;
				GetComponent<SkeletonAnimation> ().state.SetAnimation (0, "expand", false);
			} else if (e.ToString () == "speer off") {
				GetComponent<SkeletonAnimation> ().state.SetAnimation (0, "collapse", false);
			}
		} else if (state.ToString () == "level start" && e.ToString () == "speer on") {
			GetComponent<MeshRenderer> ().enabled = true;
			GetComponent<SkeletonAnimation> ().state.SetAnimation (0, "expand", false);
		}
	}
	

	public GameObject	lichtcolumnPrefab;
	public GameObject	lichtrayPrefab;
	public GameObject	lichtreinPrefab;
	public GameObject	lichtwallPrefab;

	public GameObject	lichtWallL;
	public GameObject	lichtWallR;

	/// <summary>
	/// Multiplikation applies only to a non-clone bullet still in flight, and LichtHammer only to a
	/// non-clone bullet; the charge is spent only when the power is applied. LichtGun needs no
	/// bullet and always spends it.
	/// </summary>
	private void		UsePowerAttack() {
		if (PM.Instance.getEquippedPower("attack") == "Multiplikation" && lastBullet != null) {
			if (lastBullet.state == "flight" && !(lastBullet.isClone)) {
				lastBullet.Multiplikation (PM.Instance.getPowerLevel ("Multiplikation"));
				PM.Instance.usePowerup (0);
			}
			if (lastBullet.state != "flight") {
				Utils.FSound ("no powerup");
			}
		} else if (PM.Instance.getEquippedPower("attack") == "LichtHammer" && lastBullet != null && !lastBullet.isClone) {
			if (lastBullet.state == "flight") {
				lastBullet.LichtHammer (PM.Instance.getPowerLevel ("LichtHammer"));
				PM.Instance.usePowerup (0);
			} else {
				Utils.FSound ("no powerup");
			}
		} else if (PM.Instance.getEquippedPower("attack") == "LichtGun") {
			Utils.Speer ().GetComponent<Speer> ().LichtGunStart (PM.Instance.getPowerLevel ("LichtGun"));
			PM.Instance.usePowerup (0);
		} else {
			Utils.FSound ("no powerup");
			Utils.ObjectShake (HUD.Instance.transform.Find ("PlayerBar/SmallBar/Powerup 0").gameObject, 5, 0.2f);
		}
	}

	/// <summary>
	/// The uber slot is spent before the equipped name is checked.
	/// </summary>
	private void		UsePowerUber() {
		PM.Instance.usePowerup (1);
		string name = PM.Instance.getEquippedPower("uber");
		if (name == "LichtRay") {
			LichtRay (PM.Instance.getPowerLevel ("LichtRay"));
		} else if (name == "LichtColumn") {
			StartCoroutine (LichtColumn (PM.Instance.getPowerLevel ("LichtColumn")));
		} else if (name == "LichtRein") {
			StartCoroutine (LichtRein ());
		} else {
			Debug.LogError ("No Such Power");
			Debug.Break ();
		}
	}

	public void			UsePowerDefence() {
		PM.Instance.usePowerup (2);
		string name = PM.Instance.getEquippedPower("defence");
		if (name == "LichtOrb") {
			LichtOrb (PM.Instance.getPowerLevel ("LichtOrb"));
		} else if (name == "LichtPunkte") {
			LichtPunkte (PM.Instance.getPowerLevel ("LichtPunkte"));
		} else if (name == "LichtWall") {
			LichtWall (PM.Instance.getPowerLevel ("LichtWall"));
		} else if (name == "SuperHeiss") {
			SuperHeiss (PM.Instance.getPowerLevel ("SuperHeiss"));
		} else {
			Debug.LogError ("No Such Power");
		}
	}

	/// <summary>
	/// On two-sided stages a second ray is spawned at the same spot with otherSide set.
	/// </summary>
	private void		LichtRay(int powerLevel) {
		GameObject lichtray = Instantiate (lichtrayPrefab, new Vector3 (player.transform.position.x, player.transform.position.y + 75f, lichtrayPrefab.transform.position.z), lichtrayPrefab.transform.rotation);
		lichtray.GetComponent<LichtRay> ().level = powerLevel;

		if (GM.Instance.isTwosidedStage ()) {
			lichtray = Instantiate (lichtrayPrefab, new Vector3 (player.transform.position.x, player.transform.position.y + 75f, lichtrayPrefab.transform.position.z), lichtrayPrefab.transform.rotation);
			lichtray.GetComponent<LichtRay> ().level = powerLevel;
			lichtray.GetComponent<LichtRay> ().otherSide = true;
		}
	}

	/// <summary>
	/// Waits for the end of the frame, then spawns up to three columns 0.25 s apart at 125, 525 and
	/// 925 units from the player (425 and 725 for the outer two on two-sided stages), one per level
	/// reached. The offsets are negated when the player stands on the right, and mirrored copies
	/// appear on two-sided stages.
	/// </summary>
	private IEnumerator	LichtColumn(int powerLevel) {
		yield return new WaitForEndOfFrame ();
		if (GM.Instance.getState () == GM.States.play) {
			int distance1 = 125;
			int distance2 = 525;
			int distance3 = 925;
			if (GM.Instance.isTwosidedStage ()) {
				distance2 = 425;
				distance3 = 725;
			}
			if (GM.Instance.getPlayerPlace () == GM.PlayerPlaces.Right) {
				distance1 *= -1;
				distance2 *= -1;
				distance3 *= -1;
			}

			float delay = 0.25f;
			float lichtColumnPositionY = Camera.main.transform.Find ("OffScreenColliders/BottomMissCollider").position.y - 100f;

			if (powerLevel >= 1) {
				Instantiate (lichtcolumnPrefab, new Vector3 (player.transform.position.x + distance1, lichtColumnPositionY, lichtcolumnPrefab.transform.position.z), lichtcolumnPrefab.transform.rotation);
				if (GM.Instance.isTwosidedStage ()) {
					Instantiate (lichtcolumnPrefab, new Vector3 (player.transform.position.x - distance1, lichtColumnPositionY, lichtcolumnPrefab.transform.position.z), lichtcolumnPrefab.transform.rotation);
				}
			}
			if (powerLevel >= 2) {
				yield return new WaitForSeconds (delay);
				Instantiate (lichtcolumnPrefab, new Vector3 (player.transform.position.x + distance2, lichtColumnPositionY, lichtcolumnPrefab.transform.position.z), lichtcolumnPrefab.transform.rotation);
				if (GM.Instance.isTwosidedStage ()) {
					Instantiate (lichtcolumnPrefab, new Vector3 (player.transform.position.x - distance2, lichtColumnPositionY, lichtcolumnPrefab.transform.position.z), lichtcolumnPrefab.transform.rotation);
				}
			}
			if (powerLevel >= 3) {
				yield return new WaitForSeconds (delay);
				Instantiate (lichtcolumnPrefab, new Vector3 (player.transform.position.x + distance3, lichtColumnPositionY, lichtcolumnPrefab.transform.position.z), lichtcolumnPrefab.transform.rotation);
				if (GM.Instance.isTwosidedStage ()) {
					Instantiate (lichtcolumnPrefab, new Vector3 (player.transform.position.x - distance3, lichtColumnPositionY, lichtcolumnPrefab.transform.position.z), lichtcolumnPrefab.transform.rotation);
				}
			}
		}
	}

	/// <summary>
	/// Level 0 is read as level 1; each wall is placed at a marker named after the level and stage,
	/// with _L and _R markers on two-sided stages.
	/// </summary>
	private void 		LichtWall(int level) {
		if (level == 0) {
			level = 1;
		}
		float duration = PM.Instance.powerupShop["LichtWall"]["level"][level.ToString()]["duration"].AsFloat;



		if (!GM.Instance.isTwosidedStage ()) {
			Vector3 pos = Utils.StartPointsAtStage ().transform.Find (Utils.CurrentLevel () + "/LichtWall" + GM.Instance.getStageId ()).position;
			GameObject lichtwall = Instantiate (lichtwallPrefab, pos, lichtwallPrefab.transform.rotation);

			lichtwall.GetComponent<LichtWall> ().duration = duration;
		} else if (GM.Instance.isTwosidedStage ()) {
			Vector3 posL = Utils.StartPointsAtStage ().transform.Find (Utils.CurrentLevel () + "/LichtWall" + GM.Instance.getStageId () + "_L").position;
			Vector3 posR = Utils.StartPointsAtStage ().transform.Find (Utils.CurrentLevel () + "/LichtWall" + GM.Instance.getStageId () + "_R").position;

			GameObject lichtwallL = Instantiate (lichtwallPrefab, posL, lichtwallPrefab.transform.rotation);
			GameObject lichtwallR = Instantiate (lichtwallPrefab, posR, lichtwallPrefab.transform.rotation);

			lichtwallL.GetComponent<LichtWall> ().duration = duration;
			lichtwallR.GetComponent<LichtWall> ().duration = duration;
		}
	}

	/// <summary>
	/// Undoes LichtPunkte and rebuilds a 12-marker pool.
	/// </summary>
	public void 		DeactivateLichtPunkte () {
		AudioManager.Instance.GetComponent<MusicManager> ().LichtPunkteFilter ("out");
		GM.Instance.offLichtPunkte ();
		((Camera.main).GetComponent<CameraScript>()).DeactivateLichtPunkteShader ();
		DestroyTrajectory ();
		PoolTrajectory(12);
		HUD.Instance.MultiplikatorUpdate (false, false);
	}

	/// <summary>
	/// Shrinks the marker pool to 2, which shows no markers because SetTrajectory starts at index
	/// 2, and schedules DeactivateLichtPunkte after the shop duration.
	/// </summary>
	private void 		LichtPunkte(int level) {
		float duration = PM.Instance.powerupShop["LichtPunkte"]["level"][level.ToString()]["duration"].AsFloat;
		AudioManager.Instance.GetComponent<MusicManager> ().LichtPunkteFilter ("in");

		Invoke ("DeactivateLichtPunkte", duration);

		// Level 3 sets value 3 and every other level sets 2; DeactivateActivePowers treats any
		// value above 1 as active.
		if (level == 3) {
			GM.Instance.setLichtPunkte (3);
		} else {
			GM.Instance.setLichtPunkte (2);
		}

		((Camera.main).GetComponent<CameraScript>()).LichtPunkteShader ();
		DestroyTrajectory ();
		PoolTrajectory (2);

		HUD.Instance.MultiplikatorUpdate (false, false);
	}

	/// <summary>
	/// Turns the shield's collider and mesh on, disables the player's kill colliders and enables
	/// the laser shield, then schedules DestroyLichtOrb.
	/// </summary>
	private void LichtOrb (int level) {
		float duration = PM.Instance.powerupShop["LichtOrb"]["level"][level.ToString()]["duration"].AsFloat;

		Utils.FSound ("licht orb activation");
		Utils.FSoundLoopStart ("licht orb loop");

		shield.GetComponent<PolygonCollider2D> ().enabled = true;

		shield.GetComponent<MeshRenderer> ().enabled = true;
		shield.GetComponent<SkeletonAnimation> ().state.SetAnimation (0, "god shield on", false);

		player.GetComponent<Player> ().ActivateKillColliders (false);
		laserShield.GetComponent<PolygonCollider2D> ().enabled = true;

		StartCoroutine (DestroyLichtOrb (duration));
	}

	public void	LaserShieldHit() {
		shield.GetComponent<SkeletonAnimation> ().state.SetAnimation (2, "god shield laser loop", true);
	}

	public void	LaserShieldUnHit() {
		shield.GetComponent<SkeletonAnimation> ().state.ClearTrack (2);
	}

	/// <summary>
	/// Lasts duration seconds in total: the last 1.5 seconds play the flashing clip, then the
	/// shield is hidden and all colliders return to their normal state.
	/// </summary>
	private IEnumerator DestroyLichtOrb (float duration) {
		float flashingTime = 1.5f;
		yield return new WaitForSeconds (duration - flashingTime);
		shield.GetComponent<SkeletonAnimation> ().state.SetAnimation (0, "god shield end flashing", false);
		yield return new WaitForSeconds (flashingTime);

		PM.Instance.ResetDurationPowerup (2);

		Utils.FSoundLoopStop ("licht orb loop");

		shield.GetComponent<SkeletonAnimation> ().state.ClearTracks ();
		shield.GetComponent<SkeletonAnimation> ().state.SetAnimation (0, "before god shield on", false);

		shield.GetComponent<MeshRenderer> ().enabled = false;

		player.GetComponent<Player> ().ActivateKillColliders (true);
		laserShield.GetComponent<PolygonCollider2D> ().enabled = false;
		shield.GetComponent<PolygonCollider2D> ().enabled = false;
	}

	/// <summary>
	/// Called to clear lingering powers: destroys any wall objects still set and ends LichtPunkte
	/// when its value is above 1.
	/// </summary>
	public void DeactivateActivePowers() {
		if (lichtWallL != null) {
			Destroy (lichtWallL);
		}
		if (lichtWallR != null) {
			Destroy (lichtWallR);
		}

		if (GM.Instance.getLichtPunkte() > 1) {
			DeactivateLichtPunkte ();
		}
	}

	/// <summary>
	/// Marker scale is 1.25 times the camera size multiplier for the current stage, or 1 when none
	/// is listed; with a multiplier of 2, markers are scaled to 2.5.
	/// </summary>
	public void 		ScaleTrajectory() {
		float extraScale = Camera.main.GetComponent<CameraScript> ().cameraSizeMultipliers.ContainsKey(Utils.CurrentLevelStage ()) ? Camera.main.GetComponent<CameraScript> ().cameraSizeMultipliers [Utils.CurrentLevelStage ()] : 1f;
		float trajectoryScale = 1.25f;

		for (int i = 2; i < trajectory.Count; i++) {
			trajectory [i].transform.localScale = new Vector2 (extraScale * trajectoryScale, extraScale * trajectoryScale);
		}
	}




	// Use this for initialization
	void Start () {
		// The player is the grandparent of the spear; shield, skeletons and aim objects are looked
		// up from it by path.
		player = transform.parent.parent.gameObject;

		shield 			= player.transform.Find ("Shield").gameObject;
		laserShield 	= shield.transform.Find ("LaserShield").gameObject;

		playerSkeleton = player.GetComponent<SkeletonAnimation>();
		// These handlers drive the release cycle and the no-licht lockout from the player's
		// animations.
		playerSkeleton.state.Event += new Spine.AnimationState.EventDelegate (SpeerEvent);
		playerSkeleton.state.End += new Spine.AnimationState.StartEndDelegate (End);
		playerSkeleton.state.Complete += new Spine.AnimationState.CompleteDelegate(CompleteNoLicht);
		playerSkeleton.state.Start += new Spine.AnimationState.StartEndDelegate(StartNoLicht);

		screen = Camera.main.gameObject.GetComponent<CameraScript>();
		lichtspeerSkeleton 	= GetComponent<SkeletonAnimation> ();
		trajectory = new List<GameObject> ();
		PoolTrajectory (trajectoryLength);
		ScaleTrajectory ();
		angleInHandLast = 0f;

		speerAim = player.transform.Find("AimAnimation/SpeerFollower/SpeerAim").gameObject;
		playerSkeletonAim 	= player.transform.Find ("AimAnimation").GetComponent<SkeletonAnimation> ();

		levelStartAnimation = true;
		GetComponent<MeshRenderer> ().enabled = false;


		SetSensitivity ();

		superHeissMultiplier = 1f;


		SetTouchSensitivity();

		defenceCollider = transform.root.Find ("DefenceCollider").GetComponent<Collider2D> ();
		touchMask = 1 << defenceCollider.gameObject.layer;

		// Keeps minStretchTimeRelease at or below minStretchTimeTrajectory.
		if (minStretchTimeRelease > minStretchTimeTrajectory) {
			minStretchTimeRelease = minStretchTimeTrajectory;
		}



		uberPower = PM.Instance.getEquippedUberPower ();
	}

	/// <summary>
	/// A stored value of 0 means no sensitivity has been chosen, so one is derived from screen
	/// height: 1080 px gives about 5 and 1920 px about 0.33. The derived value is saved only if no
	/// preference exists yet.
	/// </summary>
	private void SetTouchSensitivity() {
		float sensitivity = GM.Instance.getSensitivity("mobile", "Y");
		if (sensitivity == 0) {
			sensitivity = -5.5555557E-3f * (float)Screen.height + 11f;
			if (!PlayerPrefs.HasKey ("mobileSensitivityY")) {
				PlayerPrefs.SetFloat ("mobileSensitivityY", sensitivity);
			}
		} 
		ControllerManager.Instance.SetSensitivityTouch (sensitivity);
	}

	/// <summary>
	/// Clamps the touch sensitivity to 0-10 and shows it with one decimal, so 9.8 plus 0.5 displays
	/// 10.0.
	/// </summary>
	private void ChangeSensitivity(float amount) {
		float sensitivity = ControllerManager.Instance.GetSensitivityTouch ();

		sensitivity += amount;

		if (sensitivity <= 0f) {
			sensitivity = 0f;
		} else if (sensitivity >= 10f) {
			sensitivity = 10f;
		}

		HUD.Instance.transform.Find ("PlayerBar/SensitivityTest/SensitivityValue").GetComponent<Text> ().text = sensitivity.ToString ("F1");

		ControllerManager.Instance.SetSensitivityTouch (sensitivity);
	}

	/// <summary>
	/// Higher X sensitivity lowers the side-switch thresholds: at setting 10, thresholdMouseX is 1
	/// and thresholdPadX is 0.1.
	/// </summary>
	public void		SetSensitivity() {
		sensitivityMouseY = 0.1f + GM.Instance.getSensitivity("mouse", "Y") * 0.15f;
		sensitivityPadY = GM.Instance.getSensitivity("pad", "Y") * 0.5f;

		thresholdMouseX = -0.4f * GM.Instance.getSensitivity ("mouse", "X") + 5f;
		thresholdPadX = -0.06f * GM.Instance.getSensitivity ("pad", "X") + 0.7f;
	}

	/// <summary>
	/// Keys a, s and d and pad Action3, Action4 and Action2 fire slots 0, 1 and 2; a disabled slot
	/// plays a refusal sound and shakes its HUD icon.
	/// </summary>
	private void UsePowers() {
		// The touch count selects the power: 3 fingers for defence, 4 for uber; 2 fingers for
		// attack are handled by TouchAttackPower. These checks run every frame the count holds.
		if (Input.GetKeyDown ("a") || InputManager.ActiveDevice.Action3.WasPressed) {
			if (PM.Instance.isPowerupEnabled (0)) {
				UsePowerAttack ();
			} else {
				Utils.FSound ("no powerup");
				Utils.ObjectShake (HUD.Instance.transform.Find ("PlayerBar/SmallBar/Powerup 0").gameObject, 5, 0.2f);
			}
		}
		if (Input.GetKeyDown ("s") || Input.touchCount == 4 || InputManager.ActiveDevice.Action4.WasPressed) {
			if (PM.Instance.isPowerupEnabled (1)) {
				UsePowerUber ();
			} else {
				Utils.FSound ("no powerup");
				Utils.ObjectShake (HUD.Instance.transform.Find ("PlayerBar/SmallBar/Powerup 1").gameObject, 5, 0.2f);
			}
		}
		if (Input.GetKeyDown ("d") || Input.touchCount == 3 || InputManager.ActiveDevice.Action2.WasPressed) {
			if (PM.Instance.isPowerupEnabled (2)) {
				UsePowerDefence ();
			} else {
				Utils.FSound ("no powerup");
				Utils.ObjectShake (HUD.Instance.transform.Find ("PlayerBar/SmallBar/Powerup 2").gameObject, 5, 0.2f);
			}
		}
	}
	
	
	/// <summary>
	/// Set for 0.05 s by UseTouchPower; TouchDefencePower checks it one frame later so a tap that
	/// already fired a power does not also fire the defence.
	/// </summary>
	private bool							attackPowerActivated;
	// Update is called once per frame
	private void Update () {
		// TestPowerups has an empty body, so SpeerTouchUpdate does all the per-frame work.
		SpeerTouchUpdate ();
		TestPowerups ();
	}

	/// <summary>
	/// Two fingers down after a press, with no markers shown, fire the attack slot. Aiming is then
	/// blocked until full release, except during LichtGun, where the flag is cleared every frame so
	/// the held finger keeps aiming.
	/// </summary>
	private void TouchAttackPower () {
		if (Input.touchCount == 2 && touchStarted && !trajectoryPhase) {				//Detect Power Activation
			UseTouchPower (0);

			if (!lichtGun) {
				touchPowerTwoFingers = true;
				ReleaseFingers (false);
			}
		}
		if (lichtGun) {
			touchPowerTwoFingers = false;
		}
	}

	/// <summary>
	/// Slot 0 is attack, 1 uber and 2 defence; a disabled slot gets the refusal feedback.
	/// </summary>
	private void UseTouchPower(int slotNumber) {
		if (PM.Instance.isPowerupEnabled (slotNumber)) {
			if (slotNumber == 0) {
				UsePowerAttack ();
			} else if (slotNumber == 1) {
				UsePowerUber ();
			} else if (slotNumber == 2) {
				UsePowerDefence ();
			}
		} else {
			Utils.FSound ("no powerup");
			Utils.ObjectShake (HUD.Instance.transform.Find ("PlayerBar/SmallBar/Powerup " + slotNumber).gameObject, 5, 0.2f);
		}
		attackPowerActivated = true;

		Invoke ("DisableAttackPowerActivation", 0.05f);
	}

	private void DisableAttackPowerActivation() {
		attackPowerActivated = false;
	}

	/// <summary>
	/// Started every playing frame while slot 2 is equipped. After one frame it fires the defence
	/// for each new touch that lands on the defence collider, and with a single touch it also
	/// blocks aiming for that press.
	/// </summary>
	private IEnumerator	TouchDefencePower() {
		yield return null;

		if (!attackPowerActivated) {
			foreach (Touch touch in Input.touches) {
				if (touch.phase == TouchPhase.Began) {
					Vector2 touchPos = Camera.main.ScreenToWorldPoint (touch.position);
					if (defenceCollider == Physics2D.OverlapPoint (touchPos, touchMask)) {
						UseTouchPower (2);

						if (Input.touchCount == 1) {
							touchPowerDefence = true;
							ReleaseFingers (false);
						}
					} 
				}
			}
		}
	}

	/// <summary>
	/// Touch speed is the frame delta divided by deltaTime in pixels per second. Each frame must
	/// exceed 600 in the power's direction while the distance sums past 250; at 60 fps, a 12 px
	/// move per frame is 720 px/s, and 21 such frames add up to 252 and fire. Any slower frame
	/// resets the sum.
	/// </summary>
	private void 					CheckSwipePower(Vector2 touchDeltaPosition) {
		if (uberPower != PM.UberPowers.None) {
			Vector2 touchVelocity = touchDeltaPosition / Time.deltaTime;

			float thr1 = 600;
			float thr2 = 250;

			if (uberPower == PM.UberPowers.LichtColumn) {

				if (touchVelocity.y > thr1 && !trajectoryPhase) {				//Detect Power Activation
					touchPowerSwipe = true;
					swipeDelta += touchDeltaPosition.y;
					if (swipeDelta > thr2) {
						UseTouchPower (1);
						ReleaseFingers (false);
					}
				} else {
					touchPowerSwipe = false;
					swipeDelta = 0f;
				}
				
			} else if (uberPower == PM.UberPowers.LichtRay) {

				if (Mathf.Abs (touchVelocity.x) > Mathf.Abs (thr1) && !trajectoryPhase) {				//Detect Power Activation
					touchPowerSwipe = true;
					swipeDelta += Mathf.Abs (touchDeltaPosition.x);
					if (Mathf.Abs (swipeDelta) > Mathf.Abs (thr2)) {
						UseTouchPower (1);
						ReleaseFingers (false);
					}
				} else {
					touchPowerSwipe = false;
					swipeDelta = 0f;
				}
				
			} else if (uberPower == PM.UberPowers.LichtRein) {

				if (touchVelocity.y < thr1 * -1 && !trajectoryPhase) {				//Detect Power Activation
					touchPowerSwipe = true;
					swipeDelta += touchDeltaPosition.y;
					if (swipeDelta < thr2 * -1) {
						UseTouchPower (1);
						ReleaseFingers (false);
					}
				} else {
					touchPowerSwipe = false;
					swipeDelta = 0f;
				}
				
			}
		}
	}

	private float 					swipeDelta;
	private float 					swipeDeltaSecondFinger;
	/// <summary>
	/// Same test for the second finger with a 300 px distance. It resets only its own sum after
	/// firing and keeps the first finger aiming.
	/// </summary>
	private void 					CheckSwipePowerSecondFinger(Vector2 touchDeltaPosition) {
		if (Input.touches.Length > 1 && uberPower != PM.UberPowers.None && touchDeltaPosition != Vector2.zero) {
			Vector2 touchVelocity = touchDeltaPosition / Time.deltaTime;

			float thr1 = 600;
			float thr2 = 300;

			if (uberPower == PM.UberPowers.LichtColumn) {
				if (touchVelocity.y > thr1) {
					swipeDeltaSecondFinger += touchDeltaPosition.y;
					if (swipeDeltaSecondFinger > thr2) {
						UseTouchPower (1);
						swipeDeltaSecondFinger = 0f;
					}
				} else {
					swipeDeltaSecondFinger = 0f;
				}
			} else if (uberPower == PM.UberPowers.LichtRay) {
				if (Mathf.Abs (touchVelocity.x) > Mathf.Abs (thr1)) {
					swipeDeltaSecondFinger += Mathf.Abs (touchDeltaPosition.x);
					if (Mathf.Abs (swipeDeltaSecondFinger) > Mathf.Abs (thr2)) {
						UseTouchPower (1);
						swipeDeltaSecondFinger = 0f;
					}
				} else {
					swipeDeltaSecondFinger = 0f;
				}
			} else if (uberPower == PM.UberPowers.LichtRein) {
				if (touchVelocity.y < -thr1) {
					swipeDeltaSecondFinger += touchDeltaPosition.y;
					if (swipeDeltaSecondFinger < -thr2) {
						UseTouchPower (1);
						swipeDeltaSecondFinger = 0f;
					}
				} else {
					swipeDeltaSecondFinger = 0f;
				}
			}
		}
	}

	public void ResetBulletList() {
		List<BulletMovement> newBulletList = new List<BulletMovement> ();
		for (int i = 0; i < bulletList.Count; i++) {
			if (bulletList [i] != null && bulletList [i].GetComponent<Renderer> ().isVisible) {
				newBulletList.Add (bulletList [i]);
				break;
			} else if (bulletList [i] != null) {
				Destroy (bulletList[i].gameObject);
			}
		}
		bulletList.Clear ();
		bulletList = newBulletList;
	}

	/// <summary>
	/// Zero marks no previous sample, so the first frame after a press or a finger change yields a
	/// zero delta instead of a jump.
	/// </summary>
	private Vector2 lastTouchPosition;
	private Vector2 lastTouchPositionSecondFinger;
	private Vector2 currTouchPosition;
	private Vector2 currTouchPositionSecondFinger;
	private bool    touchStarted = false;
	/// <summary>
	/// True while markers are shown; set by Stretching and cleared by DestroyTrajectory.
	/// </summary>
	private bool    trajectoryPhase = false;

	private int startFingerId;
	private int secondFingerId;

	/// <summary>
	/// On a pad the id is always 0, so the finger-change reset in SpeerTouchUpdate never triggers
	/// there.
	/// </summary>
	private int GetFingerIdForTouch() {
		if (ControllerManager.Instance.getPad ()) {
			return 0;
		} else {
			return GetFirstTouch ().fingerId;
		}
	}

	/// <summary>
	/// Runs the per-frame order that the other methods depend on: press detection, finger
	/// bookkeeping, power checks, touch deltas, start point, then aiming. The moveStage and death
	/// branches restore or collapse the spear, and side flipping runs last in every state.
	/// </summary>
	private void SpeerTouchUpdate () {
		#region Input & Aim


		// Near-zero time scale means the game is paused, so no input, state or side change is
		// processed.
		if (Time.timeScale > 0.001f) {
			if ((GM.Instance.getState () == GM.States.play || GM.Instance.getState () == GM.States.conditionalPlay) && GM.Instance.getShowoff () == false) {
				if (WasPressed ()) {
					touchStarted = true;
					startFingerId = GetFingerIdForTouch();
				}

				AddFinger ();
				RemoveFinger ();
				UsePowers ();

				TouchAttackPower ();

				if (PM.Instance.IsSlotEquipped (2)) {
					StartCoroutine (TouchDefencePower ());
				}
			
				Vector2 delta = Vector2.zero;
				Vector2 deltaSecond = Vector2.zero;

				if (touchStarted && IsPressed()) {


					// When the leading finger changes, the old position is discarded so the new
					// finger does not produce a jump in aim.
					if (startFingerId != GetFingerIdForTouch()) {				//Reset position to zero if another finger
						lastTouchPosition = Vector2.zero;
						startFingerId = GetFingerIdForTouch();
					}
					
					if (!ControllerManager.Instance.getPad()) {
						currTouchPosition = GetFirstTouch ().position;
						currTouchPositionSecondFinger = GetSecondTouchPosition ();
					}

					// Current minus last position gives the per-frame move that drives both aiming
					// and swipe detection.
					if (lastTouchPosition != Vector2.zero) {
						delta = currTouchPosition - lastTouchPosition;
					} else {
						delta = Vector2.zero;
					}
					if (lastTouchPositionSecondFinger != Vector2.zero) {
						deltaSecond = currTouchPositionSecondFinger - lastTouchPositionSecondFinger;
					} else {
						deltaSecond = Vector2.zero;
					}
					
					lastTouchPosition = currTouchPosition;
					lastTouchPositionSecondFinger = currTouchPositionSecondFinger;
					
					
					CheckSwipePower(delta);
					CheckSwipePowerSecondFinger (deltaSecond);
				}

				SetTrajectoryStartPoint();
			
				// During the no-licht lockout or the level start animation, a press only plays a
				// refusal sound.
				if (noLicht == false && levelStartAnimation == false) {				//-------------------------Aiming
					SpeerAiming (delta);
				} else {
					if (WasPressed ()) {
						Utils.FSound ("no licht");
					}
				}

			} else if (GM.Instance.getState () == GM.States.moveStage) {
				// Between stages the spear is shown again if it was left collapsed and hidden, and
				// SuperHeiss ends early.
				DestroyTrajectory ();

				if (lichtspeerSkeleton.state.ToString () != "expand" && isCollapsed == true && GetComponent<Renderer> ().enabled == false) {
					lichtspeerSkeleton.state.SetAnimation (0, "expand", false);
					isCollapsed = false;
					GetComponent<Renderer> ().enabled = true;
				}

				if (GM.Instance.getSuperHeiss ()) {
					NormalTimeScale ();
					GM.Instance.offSuperHeiss ();
				}
			} else if (GM.Instance.getState () == GM.States.death) {
				// On death the spear collapses once and the lockout flags stay set, so no further
				// throws start.
				if (isCollapsed == false) {
					lichtspeerSkeleton.state.SetAnimation (0, "collapse", false);
					DestroyTrajectory ();
					isCollapsed = true;
					canRelease = false;
					noLicht = true;
				}
			}

			// onlyOnce keeps the markers from being hidden again on later showoff frames.
			if (GM.Instance.getShowoff () && onlyOnce == false) {
				DestroyTrajectory ();
				onlyOnce = true;
			}

			SideChanges ();

			// Recorded after SideChanges so the next frame's comparison sees only new flips.
			leftSideLookingLast = leftSideLooking;
		}

		#endregion
	}

	/// <summary>
	/// On a frame where the side changed, it swaps to the back skin, moves the spear behind or in
	/// front of the body through sorting order and draw order, and turns the player 180 degrees
	/// about Y.
	/// </summary>
	private void			SideChanges() {
		#region Changing Order Of Skin Layers
		if (leftSideLooking != leftSideLookingLast) {
			string slotNameSkinTail = leftSideLooking ? " Back" : string.Empty;
			playerSkeleton.skeleton.SetSkin (PM.Instance.getPlayerGender () + slotNameSkinTail);

			MeshRenderer spearMeshRenderer = GetComponent<MeshRenderer>();
			Utils.FSound ("player side change");
			if (leftSideLooking == true) {
				spearMeshRenderer.sortingOrder = -11;
				playerSkeleton.skeleton.drawOrder = player.GetComponent<Player>().drawOrderBackSlot;
			} else {
				spearMeshRenderer.sortingOrder = 11;
				playerSkeleton.skeleton.drawOrder = player.GetComponent<Player>().drawOrderFrontSlot;
			}
			player.transform.localRotation = leftSideLooking ? Quaternion.Euler( 0f, -180f, player.transform.localEulerAngles.z) : Quaternion.Euler( 0f, 0f, player.transform.localEulerAngles.z) ;
		}
		#endregion
	}

	/// <summary>
	/// Sets the full-speed flight values, shows the markers, schedules LichtGunEnd and fires a
	/// bullet immediately and then every lichtGunBulletDelay seconds.
	/// </summary>
	public void LichtGunStart (int level) {	
		Utils.FSound ("licht gun activation");
		SetLichtGunParameters ();
		SetTrajectory ();

		float duration = PM.Instance.powerupShop["LichtGun"]["level"][level.ToString()]["duration"].AsFloat;
		// A zero duration from the shop is replaced by 1 second so the gun still ends.
		if (duration == 0f) {
			duration = 1f;
		}

		Invoke ("LichtGunEnd", duration);
		lichtGun = true;
		lichtspeerSkeleton.state.SetAnimation (0, "bullet gun start", false);
		InvokeRepeating ("CreateLichtGunBullet", 0f, lichtGunBulletDelay);
	}

	private void TestPowerups () {
	}
}
