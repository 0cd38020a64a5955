using UnityEngine;

/// <summary>
/// Big lamps start glowing after 5 s, small lamps after 6 s; other names get nothing.
/// </summary>
public class LampGlow_Test : MonoBehaviour {

	public float delay;
	// Use this for initialization
	void Start () {
		Spine.Unity.SkeletonAnimation lampGlow = GetComponent<Spine.Unity.SkeletonAnimation>();
		if (gameObject.name == "BigLamp")
			lampGlow.state.AddAnimation(0, "big lamp glow", true, 5f);
		else if (gameObject.name == "SmallLamp")
			lampGlow.state.AddAnimation(0, "small lamp working", true, 6f);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
