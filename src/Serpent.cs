/*
 * Makes a serpent jump every 15 s, starting 5 s after Start. Each jump picks at random between a
 * low jump at local y -250 and a high jump at -350.
 */
using UnityEngine;

public class Serpent : MonoBehaviour {

    void SerpentJump ()
    {
        // The integer Range excludes 2, so it returns 0 or 1 with even odds.
        if (Random.Range(0,2) == 1)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, -250, transform.localPosition.z);
            GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "low jump", false);
        }
        else
        {
            transform.localPosition = new Vector3(transform.localPosition.x, -350, transform.localPosition.z);
            // Only the high jump resets timeScale to 1.
            GetComponent<Spine.Unity.SkeletonAnimation>().timeScale = 1;
            GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "high jump", false);
        }
    }
    // Use this for initialization
    void Start ()
    {
        // Invoked by string name, so the method name must stay SerpentJump.
        InvokeRepeating("SerpentJump", 5, 15);
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
