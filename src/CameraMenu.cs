/*
 * Sets up the camera's orthographic size, fills the menu backgrounds with random stars and plays a
 * timed colour-wave and negative screen effect. In scenes named "Menu" or "Start" it spawns 200
 * stars. MissShaderRoutine turns both effects on, shakes each colour channel through a tween, then
 * turns them off after the given duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CameraMenu : MonoBehaviour {


	// Use this for initialization
	void Start () {

		Camera.main.orthographicSize = GM.Instance.getCameraSize ();

		string sceneName = SceneManager.GetActiveScene().name;
		if (sceneName == "Menu" || sceneName == "Start")
		{
			for (int i = 0; i < 200; ++i)
			{
				this.GenerateStar ();
			}
		}
	}

	public IEnumerator MissShaderRoutine (float duration)
	{

		GetComponent <Aubergine.PP_LightWave>().enabled = true;

		// The integer Random.Range gives 1 to 4, so each channel ends between 7 and 10.
		LeanTween.value (this.gameObject, this.LWRed, 6, 6 + Random.Range (1, 5), duration).setEase (LeanTweenType.easeShake);
		LeanTween.value (this.gameObject, this.LWGreen, 6, 6 + Random.Range (1, 5), duration).setEase (LeanTweenType.easeShake);
		LeanTween.value (this.gameObject, this.LWBlue, 6, 6 + Random.Range (1, 5), duration).setEase (LeanTweenType.easeShake);

		GetComponent <Aubergine.PP_Negative>().enabled = true;
		yield return new WaitForSeconds (duration);
		GetComponent <Aubergine.PP_LightWave>().enabled = false;
		GetComponent <Aubergine.PP_Negative>().enabled = false;


	}
	[SerializeField]
	private GameObject starPrefab;

	private void GenerateStar()
	{
		var generatedStar = GameObject.Instantiate (starPrefab, new Vector3(0, 0, 0), Quaternion.identity);
		generatedStar.transform.localPosition = Utils.RandomPosition (Camera.main.transform.Find ("StarSpawnArea"));

		generatedStar.GetComponent<Renderer> ().sortingLayerName = "Background";
		// One minus the square root of a uniform value favours small stars, giving sizes from 0 to
		// 0.6; for example 0.25 gives (1 − 0.5) · 0.6 = 0.3.
		var size = (1 - Mathf.Sqrt (Random.Range (0.0f, 1f))) * 0.6f;
		// Depth is set to 10 after the random position is placed.
		generatedStar.transform.localPosition = new Vector3(generatedStar.transform.localPosition.x, generatedStar.transform.localPosition.y, 10);
		generatedStar.transform.localScale = new Vector2(size, size);
	}

	private void LWRed(float amount)
	{
		this.GetComponent <Aubergine.PP_LightWave>().red = amount;
	}

	private void LWGreen(float amount)
	{
		this.GetComponent <Aubergine.PP_LightWave>().green = amount;
	}

	private void LWBlue(float amount)
	{
		this.GetComponent <Aubergine.PP_LightWave>().blue = amount;
	}
	// Update is called once per frame
	void Update () {


	}
}
