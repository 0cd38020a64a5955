/*
 * Builds and animates the level 6 sky and ground: Start spawns 200 stars and 8 clouds around the
 * camera, places the moons along a path by stage and sets up per-level scenery. On 6.1 it lowers
 * most bridges and sets the two sea layers swaying; on 6.2 it wraps five walls in FaceWall, which
 * Update then toggles on music beats. The moons drift every frame and are placed again after each
 * scene load.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class BackgroundManager6 : BackgroundManager
{
	public static BackgroundManager6 BM6;

	public GameObject starPrefab;

	public Cloud[] clouds;
	Cloud cloud;

	List<Cloud> cloudsGenerated = new List<Cloud>();

	Vector3 moonsStartPosition;
	Vector3 moonsEndPosition;
	Vector3 moonsDirection;

	[HideInInspector]
	public Transform starArea;

	[HideInInspector]
	public Transform cloudArea;

	[HideInInspector]
	public Transform moons;

	[HideInInspector]
	public Transform bridges;

	public float bridgeStartY;
	GameObject seaWave1;
	GameObject seaWave2;

	FMOD.Studio.EventInstance instance;
	FMOD.Studio.EVENT_CALLBACK cb;

	[HideInInspector]
	int beatCountLast;

	List<FaceWall> faceWalls = new List<FaceWall>();




	//Awake is always called before any Start functions
	void Awake()
	{

		//Check if instance already exists
		if (BM6 == null) {
			//if not, set instance to this
			DontDestroyOnLoad(gameObject);
			BM6 = this;

			//doest main objects have background?
			if (!GM.Instance.ContainsKeyMainObject ("Background")) {
				//initialize
				GM.Instance.InitializeMainObjects ();
			}

			//if background is null, set it
			if (GM.Instance.getMainObject ("Background") == null) {
				GM.Instance.setMainObject ("Background", this.gameObject);
			}

			// The moons hang under the main camera, and only the kept instance looks them up.
			moons = Camera.main.transform.Find ("Moons");
		}else if(BM6 != this){

			Destroy(gameObject);    
		}

	}







	void Start () 
	{
		for (int i = 0; i < 200; i++) 
		{
			GenerateStar ();
		}

		for (int i = 0; i < 8; i++) 
		{
			GenerateCloudsStart();
		}

		moonsStartPosition = Camera.main.transform.Find ("MoonsStartPosition").localPosition;
		moonsEndPosition = Camera.main.transform.Find ("MoonsEndPosition").localPosition;

		moonsDirection = (moonsEndPosition - moonsStartPosition).normalized;

		MoonsPosition ();

		if (Utils.CurrentLevel () == "6.1") {
			
			bridges = transform.Find ("Ground/Bridges");
			// Height of bridge 1, which is never lowered, recorded as the bridges' starting y.
			bridgeStartY = bridges.transform.Find ("1").position.y;

			seaWave1 = transform.Find ("Ground/SeaFar").gameObject;
			seaWave2 = transform.Find ("Ground/SeaClose").gameObject;

			foreach (Transform child in bridges) {
				// Bridge children must be named by integers or int.Parse throws; every bridge
				// except 1, 11 and 12 starts 300 units lower.
				int number = int.Parse (child.name);
				if ((number > 1 && number < 11) || number > 12) {
					child.transform.position = new Vector3 (child.transform.position.x, child.transform.position.y - 300f, child.transform.position.z);
				}	
			}

			// Each sea layer ping-pongs 20 to 39 units sideways over 3 seconds, the integer Range
			// excluding 40, with the near layer moving the opposite way.
			LeanTween.moveX (seaWave1, seaWave1.transform.position.x + UnityEngine.Random.Range (20, 40), 3f).setLoopType (LeanTweenType.pingPong);
			LeanTween.moveX (seaWave2, seaWave2.transform.position.x - UnityEngine.Random.Range (20, 40), 3f).setLoopType (LeanTweenType.pingPong);

		} else if (Utils.CurrentLevel () == "6.2") {

			faceWalls.Add (new FaceWall (transform.Find ("Level/Room1/Wall1").gameObject));
			faceWalls.Add (new FaceWall (transform.Find ("Level/Room1/Wall2").gameObject));
			faceWalls.Add (new FaceWall (transform.Find ("Level/Room2/Wall3").gameObject));
			faceWalls.Add (new FaceWall (transform.Find ("Level/Room2/Wall4").gameObject));
			faceWalls.Add (new FaceWall (transform.Find ("Level/Room2/Wall5").gameObject));

			// Only walls 3 to 5 get their own face attachment; the first two keep their default
			// face.
			faceWalls [2].SetWallSkeleton ("3_wall");
			faceWalls [3].SetWallSkeleton ("4_wall");
			faceWalls [4].SetWallSkeleton ("5_wall");

		}
	}

	/// <summary>
	/// Wraps a wall's skeleton and remembers whether it is down, so each ChangeWall plays the
	/// opposite animation; walls start up, so the first call drops them.
	/// </summary>
	private class FaceWall
	{
		GameObject wall;
		SkeletonAnimation wallSkeleton;
		bool down;

		public FaceWall(GameObject newWall)
		{
			wall = newWall;
			wallSkeleton = newWall.GetComponent<SkeletonAnimation> ();
		}

		public void ChangeWall()
		{
			if (down) {
				wallSkeleton.state.SetAnimation (0, "wall rising", false);
				down = false;
			} 
			else {
				wallSkeleton.state.SetAnimation (0, "wall dropping", false);
				down = true;
			}
		}

		public void SetWallSkeleton(string attachmentName)
		{
			wallSkeleton.skeleton.SetAttachment ("wall face", attachmentName);
		}
	}








	void GenerateStar() 
	{
		GameObject star = Instantiate(
			starPrefab, 
			new Vector3(0, 0, 0),
			Quaternion.identity);

		star.transform.localPosition = Utils.RandomPosition(gameObject.transform.Find ("StarSpawnArea"));

		// magic math that makes it so there are more smaller stars than larger starPrefab
		float randomScale = (1.0f - Mathf.Sqrt(UnityEngine.Random.Range (0.0f, 1.0f))) * .8f;

		star.transform.localPosition = new Vector3(star.transform.localPosition.x, star.transform.localPosition.y, 10);
		star.transform.localScale = new Vector2(randomScale, randomScale);
		star.GetComponent<MeshRenderer>().sortingLayerName = "Background";
		star.GetComponent<MeshRenderer>().sortingOrder = -100;

		// Shifts the star by the camera position, 40 units lower, so the field surrounds the view
		// at startup.
		star.transform.position += new Vector3 (Camera.main.transform.position.x, Camera.main.transform.position.y - 40f, 0f);

		star.transform.parent = transform.Find("Stars");
	}

	void GenerateCloudsStart()
	{
		Cloud cloudPrefab = clouds [UnityEngine.Random.Range (0, clouds.Length)];
		cloud = null;
		cloud = Instantiate(
			cloudPrefab);

		cloud.transform.parent = transform.Find("Clouds");
		cloud.transform.position = Utils.RandomPosition(Camera.main.transform.Find ("CloudSpawnArea"));

		float randomScale = UnityEngine.Random.Range (.8f, 1.2f);
		cloud.transform.localScale = new Vector2(randomScale, randomScale);
		// Integer overload, so speeds run from 10 to 19.
		cloud.speed = UnityEngine.Random.Range (10, 20);

		cloudsGenerated.Add (cloud);

		cloud.GetComponent<MeshRenderer>().sortingLayerName = "Background";
		cloud.GetComponent<MeshRenderer>().sortingOrder = UnityEngine.Random.Range(1, 6);
	}










	private void MoonsPosition()
	{
		if (BM6 == this) {
			moons.transform.parent = Camera.main.transform;
			// Stage 1 puts the moons at the start position and each later stage one fifth further
			// on, so stage 3 is two fifths of the way and stage 6 reaches the end.
			moons.transform.localPosition = moonsStartPosition + (moonsEndPosition - moonsStartPosition) / 5f * (GM.Instance.getStageId () - 1);
		}
	} 

	private void MoonsMovement()
	{
		// Drifts 3 world units per second along the start-to-end direction from wherever
		// MoonsPosition last placed them.
		moons.transform.position += moonsDirection * Time.deltaTime * 3;
	}

	void OnLevelWasLoaded()
	{
		MoonsPosition ();
	}

	private void BeatChange()
	{
		if (beatCountLast != Utils.beatCount ()) {

			// In super mode every beat interval below is four times longer.
			int step = 1;

			if (GM.Instance.getSuperHeiss ()) {
				step = 4;
			}

			int bC0 = Utils.beatCount () % (4 * step);
			int bC2 = Utils.beatCount () % (6 * step);

			// Over each 6 * step beats, walls 3, 4 and 5 toggle in turn every step beats, each
			// twice per cycle; with step 4, beat 8 gives 8 % 24 = 8, which equals 2 * step, so
			// wall 5 toggles.
			if (bC2 == 0) {
				faceWalls[2].ChangeWall();
			}
			else if (bC2 == step) {
				faceWalls[3].ChangeWall();
			}
			else if (bC2 == 2 * step) {
				faceWalls[4].ChangeWall();
			}
			else if (bC2 == 3 * step) {
				faceWalls[2].ChangeWall();
			}
			else if (bC2 == 4 * step) {
				faceWalls[3].ChangeWall();
			}
			else if (bC2 == 5 * step) {
				faceWalls[4].ChangeWall();
			}

			// The first two walls toggle together every 2 * step beats, i.e. on beats 0 and 2 of
			// every four when step is 1.
			if (bC0 == 0 * step) {
				faceWalls[0].ChangeWall();
				faceWalls[1].ChangeWall();
			}
			else if (bC0 == 2 * step) {
				faceWalls[0].ChangeWall();
				faceWalls[1].ChangeWall();
			}

			beatCountLast = Utils.beatCount ();
		}
	}





	void Update () 
	{
		MoonsMovement ();

		// Only level 6.2 fills faceWalls, so beats are handled only there.
		if (Utils.CurrentLevel () == "6.2") {
			BeatChange ();
		}
	}

}
