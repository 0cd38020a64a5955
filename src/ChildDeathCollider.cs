/*
 * Derives from DeathCollider, adding only empty Start and Update methods.
 */
using UnityEngine;

public class ChildDeathCollider : DeathCollider {

	void Start () {

	}

	void Update () {

	}
}
