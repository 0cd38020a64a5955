using UnityEngine;

/// <summary>
/// Animation is picked by the object name, so the lamp objects must be named "BigLamp" or
/// "SmallLamp"; any other name plays nothing.
/// </summary>
public class LampGlow : MonoBehaviour {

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
