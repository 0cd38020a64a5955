/*
 * Holds only a public isDisabled flag; Start and Update are empty.
 */
using UnityEngine;

public class HitpointState : MonoBehaviour
{
	
	public bool isDisabled;
	
	private void Start ()
	{
	
		
	}
	
	private void Update ()
	{

	}
}
