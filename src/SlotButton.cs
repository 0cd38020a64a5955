/*
 * Holds two public flags for a slot button and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotButton:MonoBehaviour{
	public bool isLoaded;
	public bool plusEnabled;
}
