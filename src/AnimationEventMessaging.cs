using UnityEngine;

public class AnimationEventMessaging : MonoBehaviour {

	[SerializeField]
	private GameObject addressed;

	/// <summary>
	/// Relays the call under the same name. SendMessage logs an error if the receiver has no such
	/// method.
	/// </summary>
	public void EndMessage () {
		if (addressed) { // Gameobject is assigned.
			addressed.SendMessage("EndMessage"); // No param send to other object.
		}
	}
}
