/*
 * Keeps a single background object for level 1 scenes alive across scene loads. The first instance
 * registers itself with GM.Instance under "Background", and any later copy destroys itself. Start
 * places eight clouds around the camera and then adds one more off to the right every five
 * seconds. Each cloud's depth sets its speed. On level 1.2, Awake records where the gate and
 * bridge pieces start so that OnLevelWasLoaded can move them back in hardcore mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundManager1 : BackgroundManager
{

	public static BackgroundManager1 BM1;
	public Cloud[] cloudPrefabs;
	public GameObject starPrefab;

	Component[] renderers;
	bool colorsRestored;
	Dictionary<Renderer, Color> originalColors = new Dictionary<Renderer, Color>();

	GameObject gate;
	Vector3 gateStartPosition;
	Vector3 bridge2StartPosition;
	Vector3 bridge3StartPosition;
	Vector3 bridge4StartPosition;
	Vector3 bridge5StartPosition;
	Vector3 bridge8StartPosition;


	void GenerateCloud()
	{
		// The integer overload of Random.Range excludes its upper bound, so this picks index 0 to
		// 3 and cloudPrefabs needs at least four entries.
		Cloud cloud = Instantiate<Cloud>(cloudPrefabs[Random.Range(0, 4)], new Vector3(0, 0, 0), Quaternion.identity);
		cloud.transform.localPosition = Utils.RandomPosition(gameObject.transform.Find("CloudSpawnArea"));
		// The cloud has no parent yet, so local and world position are the same here. x is shifted
		// by the camera so clouds appear around the current view, and z from 7.5 to 8.5 sets their
		// depth.
		cloud.transform.localPosition = new Vector3(cloud.transform.localPosition.x + Camera.main.transform.position.x, cloud.transform.localPosition.y, Random.Range(7.5f, 8.5f));
		float randomScale = Random.Range(0.6f, 1.1f);
		cloud.transform.localScale = new Vector2(randomScale, randomScale);
		cloud.transform.localRotation = Quaternion.Euler(0, Random.Range(0, 2) * 180, 0);
		// Clouds deeper than z 8 get a speed of 10 to 20, nearer ones 20 to 40, so deeper clouds
		// drift slower. For example, z 8.3 falls in the slow band.
		if (cloud.transform.localPosition.z > 8.0f)
		{
			cloud.speed = Random.Range(10f, 20f);
		}
		else
		{
			cloud.speed = Random.Range(20f, 40f);
		}
		cloud.transform.parent = transform.Find("Plane 8/Clouds").transform;
		cloud.GetComponent<Renderer>().sortingLayerName = "Background";
		int randomStep = Random.Range(0, 2);
		// randomStep is 0 or 1, so the sorting order ends up as 3 or 11.
		int sortingOffset = randomStep * 8;
		cloud.GetComponent<Renderer>().sortingOrder = 3 + sortingOffset;
	}

	void GenerateCloudOutside()
	{
		Cloud cloud = Instantiate<Cloud>(cloudPrefabs[Random.Range(0, 4)], new Vector3(0, 0, 0), Quaternion.identity);
		cloud.transform.localPosition = Utils.RandomPosition(gameObject.transform.Find("CloudSpawnArea"));
		// Same as GenerateCloud except x is pushed 1280 units past the camera, so these clouds
		// start to the right of the in-view spawn area.
		cloud.transform.localPosition = new Vector3(cloud.transform.localPosition.x + Camera.main.transform.position.x + 1280, cloud.transform.localPosition.y, Random.Range(7.5f, 8.5f));
		float randomScale = Random.Range(0.6f, 1.1f);
		cloud.transform.localScale = new Vector2(randomScale, randomScale);
		cloud.transform.localRotation = Quaternion.Euler(0, Random.Range(0, 2) * 180, 0);
		if (cloud.transform.localPosition.z > 8.0f)
		{
			cloud.speed = Random.Range(10f, 20f);
		}
		else
		{
			cloud.speed = Random.Range(20f, 40f);
		}
		cloud.transform.parent = transform.Find("Plane 8/Clouds").transform;
		cloud.GetComponent<Renderer>().sortingLayerName = "Background";
		int randomStep = Random.Range(0, 2);
		int sortingOffset = randomStep * 8;
		cloud.GetComponent<Renderer>().sortingOrder = 3 + sortingOffset;
	}

	void GenerateStar()
	{
		GameObject star = Instantiate<GameObject>(starPrefab, new Vector3(0, 0, 0), Quaternion.identity);
		star.transform.localPosition = Utils.RandomPosition(transform.Find("StarSpawnArea"));
		// The star is offset by the camera position and 40 units down, then parented to the camera
		// so it follows the view. Its z is then set to 9 in camera space.
		star.transform.position += new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y - 40, 0);
		star.transform.parent = Camera.main.transform;
		// The square root skews the value toward 1, so scales cluster near 0 with a maximum of
		// 0.8. For example, 0.25 gives 0.4 and 0.81 gives 0.08.
		float randomSaclae = (1 - Mathf.Sqrt(Random.Range(0.0f, 1.0f))) * 0.8f;
		star.transform.localPosition = new Vector3(star.transform.localPosition.x, star.transform.localPosition.y, 9.0f);
		star.transform.localScale = new Vector2(randomSaclae, randomSaclae);
		star.GetComponent<MeshRenderer>().sortingLayerName = "Background";
		star.GetComponent<MeshRenderer>().sortingOrder = 1;
	}

	void Awake()
	{
		if (BM1 == null)
		{
			DontDestroyOnLoad(gameObject);
			BM1 = this;
			// The key is created only when missing, and the slot is filled only while it is empty,
			// so an existing registration is kept.
			if (!GM.Instance.ContainsKeyMainObject("Background"))
			{
				GM.Instance.InitializeMainObjects();
			}
			if (GM.Instance.getMainObject("Background") == null)
			{
				GM.Instance.setMainObject("Background", gameObject);
			}
		}
		else if (BM1 != this)
		{
			Destroy(gameObject);
		}
		// These positions are captured only when Awake runs on level 1.2. OnLevelWasLoaded needs
		// both these values and gate to be set.
		if (Utils.CurrentLevel() == "1.2")
		{
			gate = transform.Find("Level/Castle/gate").gameObject;
			gateStartPosition = gate.transform.position;
			bridge2StartPosition = transform.Find("Level/Bridge/bridge2").position;
			bridge3StartPosition = transform.Find("Level/Bridge/bridge3").position;
			bridge4StartPosition = transform.Find("Level/Bridge/bridge4").position;
			bridge8StartPosition = transform.Find("Level/Bridge/bridge8").position;
		}
	}

	void OnLevelWasLoaded()
	{
		// Only in hardcore mode on level 1.2 are the gate and four bridge pieces returned to where
		// Awake found them.
		if (GM.Instance.getMode() == GM.Modes.hardcore && Utils.CurrentLevel() == "1.2")
		{
			gate.transform.position = gateStartPosition;
			transform.Find("Level/Bridge/bridge2").position = bridge2StartPosition;
			transform.Find("Level/Bridge/bridge3").position = bridge3StartPosition;
			transform.Find("Level/Bridge/bridge4").position = bridge4StartPosition;
			transform.Find("Level/Bridge/bridge8").position = bridge8StartPosition;
		}
	}

	void Start()
	{

		for (int i = 0; i < 8; i++)
		{
			GenerateCloud();
		}
		// After the eight initial clouds, one off-screen cloud is added after 3 seconds and then
		// every 5 seconds.
		InvokeRepeating("GenerateCloudOutside", 3f, 5f);
	}

	void Update()
	{

	}

}
