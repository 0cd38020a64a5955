/*
 * Runs a penguin whose role is chosen by the current level stage: steersman, harpoon gun operator
 * or fisher. Steersmen loop their walk and pass hits to the vehicle they sit on. Operators are
 * limited to one per side through GM flags; each falls in and then starts the named harpoon gun
 * after a delay. Fishers walk across carrying a fish and drop it toward the player's FishPosition
 * once they pass it. Update handles death stopping, the drop check and keeping the fish drawn just
 * behind the penguin.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public class PinguinViking : Enemy {

	public bool isHit;
	public GameObject fish;
	public string type;
	public string deathType;
	bool fishReleased;
	public bool inBalloon;
	public HarpoonGun associatedHarpoonGun;
	private Transform dropFishPosition;

	private Dictionary<string,string> types = new Dictionary<string,string>();
	// Use this for initialization

	void Start () {

		enemy = gameObject;
		SetSkeletonAnimations(false);
		SetSkin();

		RandomAttachment("helmet", false);
		RandomAttachment("eyes", false);


		types.Add("1.2_2", "steersman");
		types.Add("1.2_3", "harpoonGunOperator");
		types.Add("1.2_4", "fisherPinguin");
		types.Add("2.1_5", "steersman");
		types.Add("2.2_2", "steersman");
		types.Add("2.2_3", "steersman");
		types.Add("3.2_1", "harpoonGunOperator");
		types.Add("3.2_3", "harpoonGunOperator");
		types.Add("4.1_1", "steersman");
		types.Add("4.1_2", "harpoonGunOperator");
		types.Add("4.1_4", "harpoonGunOperator");
		types.Add("4.1_5", "steersman");
		types.Add("4.2_1", "steersman");
		types.Add("5.2_1", "fisherPinguin");
		types.Add("6.1_1", "steersman");
		types.Add("6.1_3", "fisherPinguin");
		types.Add("6.1_4", "steersman");
		types.Add("6.1_5", "steersman");

		// A stage missing from the table makes the indexer throw KeyNotFoundException, so every
		// stage that spawns this penguin needs an entry.
		type = types[Utils.CurrentLevelStage()];

		deathType = "normal";

		if(Utils.CurrentLevelStage() == "1.2_4" || Utils.CurrentLevelStage() == "3.2_1" || Utils.CurrentLevelStage() == "3.2_3" || Utils.CurrentLevelStage() == "4.1_1" || Utils.CurrentLevelStage() == "4.1_2"  || Utils.CurrentLevelStage() == "4.1_4" || Utils.CurrentLevelStage() == "4.1_5" || Utils.CurrentLevelStage() == "5.2_1" || Utils.CurrentLevelStage() == "6.1_1" || Utils.CurrentLevelStage() == "6.1_3"){
			deathType = "falling";
		}

		DisableBones();

		if( type == "steersman" ){
			enemySkeleton.skeleton.SetAttachment("shield", "shield");
			enemySkeleton.skeleton.SetAttachment("weapon", "weapon skins/speer");
			enemySkeleton.state.SetAnimation(0, "walking", true).Time = Random.Range(0f, 0.5f);
			SetSortingOrder();
		}else if( type == "harpoonGunOperator" ){

			// The R side checks the first operator flag and the L side checks the second. When
			// that side is already taken, this penguin destroys itself.
			if( (!GM.Instance.getHarpoonGunOperator() && side == "R") || (!GM.Instance.getHarpoonGunOperator2() && side == "L") ){
				SpawnEnemyAtPoint();

				enemySkeleton.state.SetAnimation(0, "walking 2", true);
				enemySkeleton.skeleton.SetAttachment("shield", null);
				enemySkeleton.skeleton.SetAttachment("weapon", null);
				enemySkeleton.skeleton.SetAttachment("bone9", null);

				// falling


				float heigth = 5;

				if( Utils.CurrentLevelStage() == "4.1_4" )
					heigth = 1.5f;		
				

				MovementCurve(heigth, false);
				// The gun starts after the same value used as the fall height: 5 seconds, or 1.5
				// on "4.1_4".
				Invoke("EnableHarpoonGun", heigth);

				if(side == "L")
					GM.Instance.setHarpoonGunOperator2();
				else
					GM.Instance.setHarpoonGunOperator();
			}else{
				Destroy(gameObject);
			}

		}else if( type == "fisherPinguin" ){
			
			SpawnEnemyAtPoint();

			float walkingTimePinguin = 7;
			

			enemySkeleton.state.SetAnimation(0, "walking 2", true);
			// "kill player 2" follows after 7 seconds, the same time the horizontal tween takes.
			enemySkeleton.state.AddAnimation(0, "kill player 2", false, walkingTimePinguin);


			enemySkeleton.skeleton.SetAttachment("shield", null);
			enemySkeleton.skeleton.SetAttachment("weapon", null);
			enemySkeleton.skeleton.SetAttachment("bone9", null);
			enemySkeleton.skeleton.SetAttachment("bucket", "weapon skins/bucket");

			// Example: starting at x 100, an R penguin tweens to -1388 and an L penguin to 1588.
			int dist = 1488;
			if( side == "L" )
				dist = -dist;

			LeanTween.moveX (gameObject, transform.position.x - dist, walkingTimePinguin);

			fish = transform.Find("FishPosition/FishAlone_F").gameObject;
			fish.SetActive(true);
			fish.transform.Find("TorsoCollider").gameObject.SetActive(false);
			// The fish draws one order below the penguin on the same layer. CheckFishSortingLayer
			// keeps this in step until the fish is dropped.
			fish.GetComponent<Renderer>().sortingOrder = transform.GetComponent<Renderer>().sortingOrder - 1;
			fish.GetComponent<Renderer>().sortingLayerName = transform.GetComponent<Renderer>().sortingLayerName;

			dropFishPosition = Utils.Player().transform.Find("FishPosition");


		}

		// This runs after every branch, so on "4.1_2" it overrides the order set by
		// SetSortingOrder.
		if(Utils.CurrentLevelStage() == "4.1_2"){
			GetComponent<Renderer>().sortingOrder = 69;
			GetComponent<Renderer>().sortingLayerName = "Background";
		}

	}

	public void HitPinguin(){

		isHit = true;
		if( transform.Find("FishPosition/FishAlone_F") ){
			// A fish still parented here is marked dead together with its carrier.
			transform.Find("FishPosition/FishAlone_F").gameObject.GetComponent<Enemy>().isDead = true;
		}

		if( type == "steersman" ){
			if(inBalloon){
				// A balloon steersman is a direct child of the vehicle; otherwise the vehicle is
				// the grandparent.
				transform.parent.gameObject.SendMessage("HitVehicle");
			}else{
				transform.parent.parent.gameObject.SendMessage("HitVehicle");
			}

		}else if( type == "harpoonGunOperator" ){

			if(associatedHarpoonGun != null ){
				associatedHarpoonGun.ResetShooting();
			}


			if(side == "R")
				GM.Instance.unsetHarpoonGunOperator();
			else if(side == "L")
				GM.Instance.unsetHarpoonGunOperator2();

			// A hit before the fall ends cancels the pending start, so the gun never begins
			// shooting for this operator.
			CancelInvoke("EnableHarpoonGun");
		}
	}

	void EnableHarpoonGun(){

		// Clears all animation tracks when the operator reaches the gun.
		enemySkeleton.state.ClearTracks();


		if(Utils.CurrentLevelStage() == "3.2_3"){
			// The gun is looked up by name per stage; "4.1_4" has one gun per side.
			associatedHarpoonGun = GameObject.Find("HarpoonGun2").GetComponent<HarpoonGun>();
		}else if(Utils.CurrentLevelStage() == "4.1_4"){
			associatedHarpoonGun = GameObject.Find("HarpoonGun_"+side).GetComponent<HarpoonGun>();
		}else{
			associatedHarpoonGun = GameObject.Find("HarpoonGun").GetComponent<HarpoonGun>();
		}
		associatedHarpoonGun.isShooting = true;
	}


	void DropFish(){
		Utils.DisableEnemyColliders( gameObject );
		fishReleased = true;
		fish.transform.Find("TorsoCollider").gameObject.SetActive(true);
		// Detaching the fish lets it keep moving after this penguin is destroyed 2 seconds later.
		// fishReleased stops further drops and sorting sync.
		fish.transform.parent = null;
		fish.GetComponent<FishAlone>().FishToHeadMovement( dropFishPosition );
		Destroy(gameObject, 2);
		
	}

	// fix sortingorder of bonesanimation
	void CheckFishSortingLayer(){
		if(type == "fisherPinguin"){
			if(!fishReleased){
				if(fish.GetComponent<Renderer>().sortingOrder != transform.GetComponent<Renderer>().sortingOrder - 1 || fish.GetComponent<Renderer>().sortingLayerName != transform.GetComponent<Renderer>().sortingLayerName){
					fish.GetComponent<Renderer>().sortingOrder = transform.GetComponent<Renderer>().sortingOrder - 1;
					fish.GetComponent<Renderer>().sortingLayerName = transform.GetComponent<Renderer>().sortingLayerName;
				}
			}
		} 
	}

	void OnTriggerEnter2D( Collider2D col ){
		Debug.Log(col);
	}

	/// <summary>
	/// Drops fire only on three stages. On "1.2_4" and "6.1_3" the trigger is crossing to the left
	/// of the drop point; on "5.2_1" it is crossing to the right. Every other stage returns false.
	/// </summary>
	bool checkDrop(){
		if(type == "fisherPinguin"){
			if(!isDead && !fishReleased ){
				if( ( (Utils.CurrentLevelStage() == "1.2_4" || Utils.CurrentLevelStage() == "6.1_3") && transform.position.x < dropFishPosition.position.x ) ||
				   (Utils.CurrentLevelStage() == "5.2_1" && transform.position.x > dropFishPosition.position.x ) ){
					return true;
				}
			}
		} 
		return false;
	}

	// Update is called once per frame
	void Update () {
		OnDeathStop();
		// The drop is checked before the sorting sync, so a fish released this frame is not
		// re-sorted.
		if(checkDrop()){
			DropFish();
		}
		CheckFishSortingLayer();

	}

}
