/*
 * Plays a one-off explosion. It activates a particle child and grows the object to 2600, or 1800
 * with smallParticles, over 0.15 seconds. Its circle collider stays on for 0.2 seconds. It also
 * shakes and ripples the camera, plays a sound and destroys itself after 2 seconds.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

    public float scale;
    public bool smallParticles;

	void DisableCollider(){

		GetComponent<CircleCollider2D>().enabled = false;
	}


	void Start () {

        Transform explosionParticles = transform.Find("ExplosionParticles");

        scale = 2600;
            
        if (smallParticles) {

            explosionParticles = transform.Find("ExplosionParticlesSmall");

            scale = 1800;
        }

        explosionParticles.gameObject.SetActive(true);
        LeanTween.scale(gameObject, new Vector3(scale, scale, 0f), 0.15f);

        Invoke("DisableCollider", 0.2f);

        Destroy(gameObject, 2f);

        Camera.main.GetComponent<CameraScript>().DoShake(15f, 0.3f);
        Camera.main.GetComponent<CameraScript>().RippleEffect(transform.position);

        Utils.FSound("big explosion");
    }  

}
