/*
 * Runs a flying eye enemy that enters on MovementCurve with its "blades" bone spun every frame.
 * The blades turn at rotationSpeed degrees per second, ten times faster while killing, and stop
 * once dead. EyeHit knocks the eye sideways, drops it to the floor and plays the falling
 * animations.
 */
using UnityEngine;
using System;

public class SpinningEye : Enemy {

    public float rotationSpeed;

    public AnimationCurve fallingCurve;


    // Use this for initialization
    void Start () {

		enemy = gameObject;
		

        // Adding some animation states
        stateMovement.Add("walking", speed);
        
        
        SetSkeletonAnimations(true);
        SetSkin();

        DisableBones();
		SpawnEnemyAtPoint();
		

		MovementCurve( 5, true );

    }

	private void EyeRotation( float rotation ){
		enemySkeleton.skeleton.FindBone("blades").rotation = rotation;
	}

	public void EyeHit(){
	
		// The tween starts from the current blade angle wrapped into 0 to 360 and ends at 270,
		// taking the same 0.833 s as the sideways knock.
		LeanTween.value(gameObject, EyeRotation ,enemySkeleton.skeleton.FindBone("blades").rotation%360, 270, 0.833f).setEase(LeanTweenType.linear);

		Vector3 posFloor = Utils.FindFloor();
		// The fall lasts one second per 400 units of height; for example, an eye at y 600 over a
		// floor at 200 falls for 1 s.
		float time =  Mathf.Abs( ( posFloor.y)  - ( transform.position.y) ) / 400;
		float timeHorizontal = 0.833f;

		Vector3 posHorizontal = transform.position + transform.right * UnityEngine.Random.Range(70f,90f);
		
		LeanTween.move (gameObject, posHorizontal, timeHorizontal ).setEase (LeanTweenType.easeOutExpo);
		// The drop starts only after the sideways move ends and targets 50 units below the floor.
		LeanTween.moveY(gameObject, posFloor.y - 50, time ).setEase(LeanTweenType.easeInExpo).setDelay(timeHorizontal);


		enemySkeleton.state.SetAnimation(0, "headshot hit", false);
		enemySkeleton.state.AddAnimation(0, "falling", true, 0);
		// "falling ground" is queued with the fall duration as its delay, so it plays after the
		// looping fall.
		enemySkeleton.state.AddAnimation(0, "falling ground", false, time);

	}


    private void BladesRotation()
    {
        if (!this.isKilling && !this.isDead)
            enemySkeleton.skeleton.FindBone("blades").rotation += this.rotationSpeed * Time.deltaTime;
        else if (this.isKilling)
            enemySkeleton.skeleton.FindBone("blades").rotation += this.rotationSpeed * Time.deltaTime * 10;


    }

    // Update is called once per frame
    void Update () {

		if( transform.position.y < -1200){
			Destroy(gameObject);
		}

		BladesRotation();
        OnDeathStop();

			
	}
}
