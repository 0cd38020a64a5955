/*
 * Keeps a single background instance alive across scene loads and registers it under "Background"
 * when that slot is empty, while duplicates destroy themselves. It holds cloud prefabs and Spine
 * animations for the travel tubes and force fields, and finds its CloudsArea in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class BackgroundManager4 : BackgroundManager
{

	public static BackgroundManager4 BM4;
	public Cloud[] clouds;
	public List<Cloud> cloudsGenerated = new List<Cloud>();
	private Cloud cloud;
	private Transform cloudsArea;

	public SkeletonAnimation travelTube1, travelTube2, travelTube3, forceField1_1, forceField1_2, forceField2_1, forceField2_2;

	private void GenerateCloudsStart()
	{
		// GenerateCloudsStart parents clouds to cloudsArea, so it needs Start to have run first.
		// Its integer Random.Range gives speeds from 10 to 19.
		Cloud cloudPrefab = clouds[Random.Range(0, clouds.Length)];
		cloud = null;
		cloud = Instantiate<Cloud>(cloudPrefab);
		cloud.transform.parent = cloudsArea;
		cloud.transform.position = Utils.RandomPosition(Camera.main.transform.Find("CloudSpawnArea"));
		float randomScale = Random.Range(0.8f, 1.2f);
		cloud.transform.localScale = new Vector2(randomScale, randomScale);
		cloud.speed = Random.Range(10, 20);
		cloudsGenerated.Add(cloud);
	}

	void Awake()
	{
		if (BM4 == null)
		{
			DontDestroyOnLoad(gameObject);
			BM4 = this;
			if (!GM.Instance.ContainsKeyMainObject("Background"))
			{
				GM.Instance.InitializeMainObjects();
			}
			if (GM.Instance.getMainObject("Background") == null)
			{
				GM.Instance.setMainObject("Background", gameObject);
			}
		}
		else if (BM4 != this)
		{
			Destroy(gameObject);
		}
	}

	void OnLevelWasLoaded()
	{

	}

	void Start()
	{
		cloudsArea = transform.Find("CloudsArea");
	}

	void Update()
	{

	}
}
