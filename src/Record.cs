/*
 * A keyboard debug and capture tool. Held keys pan and zoom the camera when movementState is set,
 * and other keys adjust the time scale and toggle the HUD, score and lichtgod flags. BlackScreen
 * fades a huge sprite over the view on the Cutscene layer and moves the player and the last bullet
 * onto that layer. It can also start GenerateStars, which spawns star prefabs around the camera.
 * lastTimescale links ChangeTime to the NormalTime and StopTime toggles.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Record : MonoBehaviour {

	private float lastTimescale;

	// HUD FLAG
	public bool hudActive;

	// MOV FLAG
	public bool movementState;

	// POINTS FLAG
	public bool pointsActive;

	// SCORE FLAG
	public bool scoreActive;

	// LICHTGOD FLAG
	public bool lichtgodActive;

 	// LOCK CAM FLAG
 	private bool lockedCamera;

	// Use this for initialization
	void Start () {

		// HUD FLAG
		hudActive = true;

		// SCORE FLAG
		scoreActive = true;

		// LICHTGOD FLAG
		lichtgodActive = true;

	 	// TIMESCALE
		lastTimescale = 1.0f;
	}

	void MoveCamera(float horizontal, float vertical){
		float MOV_SPEED = 100.0f;
		horizontal *= MOV_SPEED;
  		vertical *= MOV_SPEED;
		// Dividing deltaTime by timeScale turns it back into real time, so the camera moves 100
		// units per real second at any time scale. For example, at timeScale 0.01 a 0.0001
		// deltaTime still counts as 0.01 s.
		transform.position += new Vector3( horizontal * (Time.deltaTime/Time.timeScale), vertical * (Time.deltaTime/Time.timeScale), 0);
	}

	void SizeCamera(float direction){
		float SIZE_SPEED = 100.0f;
		// Uses the same real-time scaling; a positive direction enlarges the orthographic size and
		// shows more of the scene.
		Camera.main.orthographicSize += (SIZE_SPEED * direction) * (Time.deltaTime/Time.timeScale);
	}

	void NormalTime(){
		// Toggles between 1.0 and lastTimescale; when lastTimescale is also 1.0, the scale stays
		// at 1.0.
		if(Time.timeScale!=1.0f){
			Time.timeScale = 1.0f;
		}else{
			Time.timeScale = this.lastTimescale;
		}
	}
	void StopTime(){
		// 0.01 is nonzero, so the deltaTime/timeScale divisions in the camera methods stay finite
		// while time is almost frozen.
		if(Time.timeScale != 0.01f){
			Time.timeScale = 0.01f;
		}else{
			Time.timeScale = this.lastTimescale;
		}
	}

	void DefaultTimescale(){
		// This does not update lastTimescale, so the next toggle returns to whatever ChangeTime
		// last set.
		Time.timeScale = 1.75f;
		Debug.Log("Timescale = 1.75");
	}

	// SCORE
	void ScoreToggle(){
		scoreActive = !scoreActive;
	}

	// LICHTGOD
	void LichtgodToggle(){
		lichtgodActive = !lichtgodActive;
	}

	void ChangeTime(float value){
		float CHANGE_SPEED = 1.0f;
		// Changes the scale by about 1 per real second. For example, holding m for 0.5 real
		// seconds from 1.0 gives about 1.5. The result becomes the value the toggles restore.
		Time.timeScale += value * (Time.deltaTime/Time.timeScale) * CHANGE_SPEED;
		this.lastTimescale = Time.timeScale;
		Debug.Log("TIMESCALE: "+this.lastTimescale.ToString());
	}

	void HudToggle(){
		Transform hud = HUD.Instance.transform;

		// Passing true also collects components on inactive objects, so hidden HUD parts are
		// switched as well.
		Text[] texts = hud.GetComponentsInChildren<Text>(true);
		Image[] images = hud.GetComponentsInChildren<Image>(true);
		bool enabledDecision = (hudActive==true)?false:true;

		hudActive = enabledDecision;

		foreach(Text t in texts){
			t.enabled = enabledDecision;
		}
		foreach(Image i in images){
			i.enabled = enabledDecision;
		}

	}

	 /// <summary>
	 /// Held keys use GetKey and act every frame, while toggles use GetKeyUp so that one press
	 /// flips the state once.
	 /// </summary>
	 void KeyActions(){
		if(this.movementState==true){
		    if(Input.GetKey("u")){
		        MoveCamera(0.0f,+1.0f);
		    }
		    if(Input.GetKey("h")){
		        MoveCamera(-1.0f,0.0f);
		    }
		    if(Input.GetKey("j")){
		        MoveCamera(0.0f,-1.0f);
		    }
		    if(Input.GetKey("k")){
		        MoveCamera(+1.0f,0.0f);
		    }
		    if(Input.GetKey("y")){
		        SizeCamera(+1.0f);
		    }
		    if(Input.GetKey("i")){
		        SizeCamera(-1.0f);
		    }
		}
		if(Input.GetKeyUp("g")){
			StopTime();
		}
		if(Input.GetKeyUp("b")){
			NormalTime();
		}
		if(Input.GetKey("n")){
			ChangeTime(-1.0f);
		}
		if(Input.GetKey("m")){
			ChangeTime(+1.0f);
		}
		if(Input.GetKey(",")){
			DefaultTimescale();
		}
		if(Input.GetKeyUp("v")){
			HudToggle();
		}

		// SCORE
		if(Input.GetKeyUp("c")){
			ScoreToggle();
		}

		// LICHTGOD
		if(Input.GetKeyUp("x")){
			LichtgodToggle();
		}
	}

	// STARS
	void BlackScreen(bool withStars){
		// LOADING
		GameObject loadingSprite = GameObject.Find("EndMenu/Loading");

		// BLACK SPRITE
		Sprite sp = Resources.Load<Sprite>("Test/testsprite");
		GameObject spriteObject = new GameObject();
		spriteObject.AddComponent<SpriteRenderer>();
		SpriteRenderer rendererSprite = spriteObject.GetComponent<SpriteRenderer>();
		rendererSprite.sprite = sp;
		// A sprite scaled 200000 times and centred on the camera covers the view. It starts with
		// alpha 0, and the LeanTween.alpha call below fades it in over 0.5 s.
		spriteObject.transform.localScale = new Vector3(200000.0f,200000.0f,1.0f);
		spriteObject.transform.position = new Vector3(Camera.main.transform.position.x,Camera.main.transform.position.y,0.0f);
		rendererSprite.enabled = true;
		Color spriteColor = rendererSprite.color;
		rendererSprite.color = new Color(spriteColor.r,spriteColor.g,spriteColor.b,0.0f);


		// CUTSCENE PLAYER
		Utils.Player().GetComponent<MeshRenderer>().sortingLayerName = "Cutscene";

		// CUTSCENE BULLET
		if(Utils.Speer().GetComponent<Speer>().lastBullet){
			// On the Cutscene layer the black sprite keeps order 0, stars use 1, the trail 5 and
			// the bullet 6, so the bullet draws above its trail and both draw above the stars.
			Utils.Speer().GetComponent<Speer>().lastBullet.GetComponent<MeshRenderer>().sortingLayerName = "Cutscene";
			Utils.Speer().GetComponent<Speer>().lastBullet.GetComponent<MeshRenderer>().sortingOrder = 6;

			if(Utils.Speer().GetComponent<Speer>().lastBullet.transform.Find("Trail")){
				Utils.Speer().GetComponent<Speer>().lastBullet.transform.Find("Trail").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Cutscene";
				Utils.Speer().GetComponent<Speer>().lastBullet.transform.Find("Trail").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 5;
			}
		}

		// ANIMATION
		LeanTween.alpha(spriteObject,1.0f,0.5f);

		// SPITE TO CUTSCENE LAYER
		rendererSprite.sortingLayerName = "Cutscene";

		if(withStars == true){
			StartCoroutine(GenerateStars());
		}
	}

	// STARS
	IEnumerator GenerateStars(){
		// The first batch comes after 0.3 s, then 15 batches follow 0.03 s apart. Each batch
		// spawns 59 stars because i runs from 1 to 59, making 885 stars in all.
		yield return new WaitForSeconds(0.3f);
		float delay = 0.03f;  
		float number = 60;
		for(int j = 0; j < 15; j++){
			yield return new WaitForSeconds(delay);
			for(int i = 1; i < number; i++){
				GenerateStar();
			}
		}
	}

 	// LOCK CAM
 	void LockCameraRotation(bool decision){
 		this.lockedCamera = decision;
 	}
 	void LockCamera(){
		// Parenting the camera to the last bullet makes it follow that bullet; lockedCamera is
		// only set separately by LockCameraRotation.
		Camera.main.transform.parent = Utils.Speer().GetComponent<Speer>().lastBullet.transform;
 	}
	void GenerateStar(){
		GameObject star;
		GameObject starPrefab = null;

		GameObject background = Utils.Background();

		// Only episodes 1, 2 and 6 supply a star prefab; in any other episode starPrefab stays
		// null and no star is made.
		if(Utils.CurrentEpisode() == "1"){
			starPrefab = background.GetComponent<BackgroundManager1>().starPrefab;
		}
		if(Utils.CurrentEpisode() == "2"){
			starPrefab = background.GetComponent<BackgroundManager2>().starPrefab;
		}
		if(Utils.CurrentEpisode() == "6"){
			starPrefab = background.GetComponent<BackgroundManager6>().starPrefab;
		}

		if(starPrefab != null){
			star = Instantiate(starPrefab, new Vector3(0, 0, 0), Quaternion.identity);
			// Each star is offset randomly within ±3000 in x and ±1500 in y around the camera.
			star.transform.localPosition = Camera.main.transform.position + new Vector3(Random.Range(-3000.0f,3000.0f),Random.Range(-1500.0f,1500.0f),3.0f);
			star.GetComponent<MeshRenderer>().sortingLayerName= "Cutscene";
			star.GetComponent<MeshRenderer>().sortingOrder= 1;

			// RANDOM SIZE
			float scale = (1.0f-Mathf.Sqrt(Random.Range(0.0f,1.0f))) * 0.8f;
			star.transform.localScale = new Vector2(scale,scale);
		}
	}

	// Update is called once per frame
	void Update () {
	}
}
