/*
 * Records which collider a trigger hit and gives it a priority rank from the collider's name.
 */
using UnityEngine;

public class FrameCollision
{
	public GameObject hitCollider;
	public GameObject sourceTrigger;
	public int rank;

	public FrameCollision (GameObject _hitCollider, GameObject _sourceTrigger)
	{
		hitCollider = _hitCollider;
		sourceTrigger = _sourceTrigger;
		rank = this.CalculateRank();
	}

	/// <summary>
	/// A name matches at most one check, so the rank is 20, 15, 10 or 5, or 1 for any other name.
	/// </summary>
	private int CalculateRank ()
	{
		int _rank = 1;

		if(this.hitCollider.name == "ExplosionCollider")
		{
			_rank = _rank * 20;
		}

		if(this.hitCollider.name == "AncientEyeRocket")
		{
			_rank = _rank * 15;
        }

		if(this.hitCollider.name == "HeadCollider")
		{
			_rank = _rank * 10;
		}

		if(this.hitCollider.name == "TorsoCollider")
		{
			_rank = _rank * 5;
		}

		return _rank;
	}
}
