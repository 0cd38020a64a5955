/*
 * Moves objects along a randomised projectile arc. BoneMovementData stores per-bone launch values,
 * and the bone overload of ParabolicMovement steps a Spine bone from them. RandomBoneMovement
 * applies the same formula to its own transform, using its own fields set by SetStartValues, with
 * t advanced in Update.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class BoneMovementData{

	public Bone enemyBone;
	public float enemyBoneLength;
	
	// Properties
	public float startPointX; // positionX
	public float startPointY; // positionY
	public float angle; // hit angle
	public float velocity; // hit velocity
	public float angleCos;
	public float angleTan;
	public float motion_b;
	public float rotation;
	public float t;
	public float gravity = 10f;
	
	public BoneMovementData(Bone bone, float boneLength, float boneStartPointX, float boneStartPointY, float boneHitAngle, float boneHitAngleVariation, float boneHitVelocity, float boneHitVelocityVariation){
		
		enemyBone = bone;
		enemyBoneLength = boneLength;		
		startPointX = boneStartPointX;
		startPointY = boneStartPointY;
		
		// The angle is passed to Mathf.Cos and Mathf.Tan, so it is in radians.
		angle = boneHitAngle + Random.Range (-boneHitAngleVariation, boneHitAngleVariation);
		velocity = boneHitVelocity + Random.Range(-boneHitVelocityVariation, boneHitVelocityVariation);
		angleCos = Mathf.Cos (angle);
		angleTan = Mathf.Tan (angle);
		// This is the quadratic term of the trajectory y = tan(a)·x − g·x²/(2v²cos²a). A velocity
		// of 0, or an angle whose cosine is 0, makes the divisor 0.
		motion_b = -1f * gravity / (2f * Mathf.Pow (velocity, 2f) * Mathf.Pow (angleCos, 2f));
		rotation = Random.Range (-10f, 10f);
		t = 0f;
		
	}
	
}


public class RandomBoneMovement : MonoBehaviour {
	
	// Components
	
	private Spine.Unity.SkeletonAnimation enemySkeleton;
	
	// Movement variables
	
	private float t;
	private float curveX;
	private float curveY;
	private float speed;
	
	public float hitAngle;
	public float hitAngleVariation;
	public float hitVelocitiy;
	public float hitVelocitiyVariation;
	public float scaleModifier;
	
	public float startPointX; // positionX
	public float startPointY; // positionY
	public float angle; // hit angle
	public float velocity; // hit velocity
	public float angleCos;
	public float angleTan;
	public float motion_b;
	public float rotation;
	
	List<BoneMovementData> boneMovementData = new List<BoneMovementData>();
	
	public float gravity = 10f;
	
	private void ParabolicMovement( BoneMovementData bd){
		// Example: with angle 0, velocity 10 and gravity 10, motion_b is -0.05. At t = 1, curveX =
		// 10 and curveY = -5, so the bone moves 10 units toward -x and 5 units down.
		curveX = bd.velocity * t * bd.angleCos;
		
		curveY = bd.angleTan * curveX + (  bd.motion_b * Mathf.Pow(curveX,2)) ;
		
		bd.enemyBone.x = bd.startPointX - ( curveX );
		bd.enemyBone.y = bd.startPointY + ( curveY );
		
		// The spin is added on every call, so the turn rate depends on how often this runs.
		bd.enemyBone.rotation += bd.rotation;
	}
	
	private void ParabolicMovement(){
		curveX = velocity * t * angleCos;
		
		curveY = angleTan * curveX + (  motion_b * Mathf.Pow(curveX,2)) ;
		
		transform.position = new Vector3( startPointX - ( curveX ), startPointY + ( curveY ), transform.position.z);
		
		float multiplyRotation = 3;
		// The spin is recomputed from t rather than added each frame, growing at three times the
		// random rotation value.
		transform.rotation = Quaternion.Euler(transform.rotation.x,transform.rotation.y, transform.rotation.z + rotation * t * multiplyRotation  );
	}
	
	
	public void SetStartValues(){
		
		startPointX = transform.position.x; // positionX
		startPointY = transform.position.y; // positionY
		
		angle = hitAngle + Random.Range (-hitAngleVariation, hitAngleVariation);
		velocity = hitVelocitiy + Random.Range(-hitVelocitiyVariation, hitVelocitiyVariation);
		angleCos = Mathf.Cos (angle);
		angleTan = Mathf.Tan (angle);
		motion_b = -1f * gravity / (2f * Mathf.Pow (velocity, 2f) * Mathf.Pow (angleCos, 2f));
		rotation = Random.Range (-10f, 10f);
		t = 0f;
		
	}
	
	/// <summary>
	/// Replaces the speed rather than adding to it.
	/// </summary>
	private void IncreaseSpeed(float amount){
		speed = amount;
	}
	
	// Use this for initialization
	void Start () {
		
		// Time along the arc runs 10 times faster than real time until IncreaseSpeed changes it.
		speed = 10f;
		SetStartValues();
		

		
	}
	
	
	
	// Update is called once per frame
	void Update () {		
		
		// Movement
		t += Time.deltaTime * speed;
		ParabolicMovement();		
	}
}
