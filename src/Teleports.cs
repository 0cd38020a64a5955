/*
 * Manages up to three teleport triggers whose Spine animations and BoxCollider2D are switched
 * together. Level 4.2 finds three triggers under this object at Start and begins in the middle.
 * Level 5.2 finds only the left and right triggers, under moving ramp points, when ShowTeleports
 * runs. currentTeleport holds the trigger the player last arrived at. A hit moves the player,
 * records the place in GM, reopens the previous trigger and closes the one that was hit.
 */
using UnityEngine;

using Spine;
using Spine.Unity;

public class Teleports : MonoBehaviour {

	public GameObject teleport1, teleport2, teleport3;

	public GameObject player;
	/// <summary>
	/// 1 is left, 2 is middle and 3 is right. It is 2 at Start in 4.2 and 1 after ShowTeleports in
	/// 5.2.
	/// </summary>
	public int currentTeleport;

	public GameObject teleportParticlesPrefab;

	public Transform pointL, pointR;

	void Start () {
		player = Utils.Player ();

		if (Utils.CurrentLevel () == "4.2") {
			teleport1 = transform.Find ("TeleportTrigger1").gameObject;
			teleport2 = transform.Find ("TeleportTrigger2").gameObject;
			teleport3 = transform.Find ("TeleportTrigger3").gameObject;
			currentTeleport = 2;
		}
	}

	public void ShowTeleports () {
		// In 4.2 the middle trigger, where the player starts, is hidden and both sides open. In
		// 5.2 only the right one opens, since currentTeleport is 1.
		if (Utils.CurrentLevel () == "4.2") {
			teleport2.SetActive (false);
			StartTeleportLong (teleport1);
			StartTeleportLong (teleport3);
		} else if (Utils.CurrentLevel () == "5.2") {
			pointL = transform.Find ("EngineMaster/RampFollower/TeleportPoint_L");
			pointR = transform.Find ("EngineMaster/RampFollower/TeleportPoint_R");

			teleport1 = pointL.transform.Find ("TeleportTrigger1").gameObject;
			teleport3 = pointR.transform.Find ("TeleportTrigger3").gameObject;
			currentTeleport = 1;
			StartTeleportLong (teleport3);
		}
	}

	/// <summary>
	/// "start long" plays once and "loop on" is queued with zero delay to follow it. The collider
	/// is enabled so the trigger can react.
	/// </summary>
	private void StartTeleportLong(GameObject teleport) {
		teleport.SetActive (true);
		SkeletonAnimation anim1 = teleport.GetComponent<SkeletonAnimation> ();
		anim1.state.SetAnimation (0, "start long", false);
		anim1.state.AddAnimation (0, "loop on", true, 0f);
		teleport.GetComponent<BoxCollider2D> ().enabled = true;
	}

	public void StartTeleportShort(GameObject teleport) {
		teleport.SetActive (true);
		SkeletonAnimation anim1 = teleport.GetComponent<SkeletonAnimation> ();
		anim1.state.SetAnimation (0, "start short", false);
		anim1.state.AddAnimation (0, "loop on", true, 0f);
		teleport.GetComponent<BoxCollider2D> ().enabled = true;
	}

	/// <summary>
	/// Hides all three, then shows one. A number outside 1 to 3 leaves all hidden but is still
	/// stored.
	/// </summary>
	public void ActivateTeleportNumber(int teleportNumber) {
		teleport1.SetActive (false);
		teleport2.SetActive (false);
		teleport3.SetActive (false);

		if (teleportNumber == 1) {
			teleport1.SetActive (true);
		} else if (teleportNumber == 2) {
			teleport2.SetActive (true);
		} else if (teleportNumber == 3) {
			teleport3.SetActive (true);
		}
		currentTeleport = teleportNumber;
	}

	/// <summary>
	/// Plays the off animation and disables the collider but leaves the object active.
	/// </summary>
	public void HideTeleport(GameObject teleport) {
		teleport.GetComponent<SkeletonAnimation> ().state.SetAnimation (0, "teleport off", false);
		teleport.GetComponent<BoxCollider2D> ().enabled = false;
	}

	/// <summary>
	/// Each field is checked for null because 5.2 does not look up teleport2.
	/// </summary>
	public void DisableTeleports () {
		if (teleport1 != null) { teleport1.SetActive (false); }
		if (teleport2 != null) { teleport2.SetActive (false); }
		if (teleport3 != null) { teleport3.SetActive (false); }
	}

	private void HitTeleport(GameObject teleport) {
		// In 4.2 only x changes. In 5.2 the player takes the parent point's x and y, since that
		// point moves with the ramp.
		if (Utils.CurrentLevel () == "4.2") {
			player.transform.position = new Vector3(teleport.transform.position.x, player.transform.position.y, player.transform.position.z);
		} else if (Utils.CurrentLevel () == "5.2") {
			Transform teleportParent = teleport.transform.parent;
			player.transform.position = new Vector3(teleportParent.transform.position.x, teleportParent.transform.position.y, player.transform.position.z);
		}

		if (teleport == teleport1) { GM.Instance.setPlayerPlace (GM.PlayerPlaces.Left); }
		else if (teleport == teleport2) { GM.Instance.setPlayerPlace (GM.PlayerPlaces.Middle); }
		else if (teleport == teleport3) { GM.Instance.setPlayerPlace (GM.PlayerPlaces.Right); }

		// The order matters: ActivateOldTeleport reads currentTeleport before
		// DeactivateNewTeleport overwrites it with the trigger just hit.
		ActivateOldTeleport ();
		DeactivateNewTeleport (teleport);

		GameObject teleportParticles = Instantiate (teleportParticlesPrefab, teleport.transform.position, teleport.transform.rotation);
		// The particles are parented so they follow the trigger, and are removed after 3 seconds.
		teleportParticles.transform.parent = teleport.transform;
		Destroy (teleportParticles, 3.0f);
	}

	public void ActivateOldTeleport() {
		// A currentTeleport of 1, or any value other than 2 or 3, reopens teleport1.
		GameObject oldTeleport = teleport1;

		if (currentTeleport == 2) {
			oldTeleport = teleport2;
		} else if (currentTeleport == 3) {
			oldTeleport = teleport3;
		}

		StartTeleportShort (oldTeleport);
		oldTeleport.GetComponent<BoxCollider2D> ().enabled = true;
	}

	public void DeactivateNewTeleport(GameObject teleport) {
		teleport.GetComponent<BoxCollider2D> ().enabled = false;
		teleport.GetComponent<SkeletonAnimation> ().state.SetAnimation (0, "hit short", false);

		// Objects that match none of the three fields leave currentTeleport unchanged.
		if (teleport == teleport1) {
			currentTeleport = 1;
		} else if (teleport == teleport2) {
			currentTeleport = 2;
		} else if (teleport == teleport3) {
			currentTeleport = 3;
		}
	}
	
	void Update () {
	}
}
