/*
 * Forwards a hit on this target, with its object name, to the SpawnSystem on its root object.
 */
using UnityEngine;

public class TotemTargetTutorial : MonoBehaviour {

    void Start () {
	}

	void Update () {
	
	}

	public void TotemTargetHit (bool isTrispeer) {
		transform.root.gameObject.GetComponent<SpawnSystem>().TotemTargetHit (gameObject.name, isTrispeer);
	}
}
