/*
 * Spawns one instance of the player prefab whenever CreateStage is called.
 */
using UnityEngine;

public class StageCreator : MonoBehaviour {
	public GameObject playerPrefab;

	public void CreateStage () {
		Instantiate (playerPrefab);
	}
}
