/*
 * Keeps a single background instance alive across scene loads and drives the sun pair under the
 * main camera, the clouds and the pyramid light animations. On each load the suns are placed along
 * a start-to-end line according to the stage number, then drift along that line every frame. Their
 * alpha can also be tweened. Start adds eleven clouds and starts the pyramid lights with staggered
 * delays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class BackgroundManager3 : BackgroundManager
{

	public static BackgroundManager3 BM3;
	public Cloud[] clouds;
	public List<Cloud> cloudsGenerated = new List<Cloud>();
	private Cloud cloud;

	public SkeletonAnimation pyramidLicht1, pyramidLicht2, pyramidLicht3, pyramidLicht4, pyramidLicht5, lichtBridge, lichtStatue;
	public GameObject lichtTrigger;

	public SkeletonAnimation liftUp;
	public SkeletonAnimation liftDown;
	public SkeletonAnimation teleporter;

	private Transform cloudsArea;

	private Vector3 sunsStartPosition;
	private Vector3 sunsEndPosition;
	private Vector3 sunsDirection;
	[HideInInspector]
	public Transform suns;
	private SkeletonAnimation sunSkeleton;
	private SkeletonAnimation sunSkeleton1;

	private void SunMovement()
	{
		// The suns move 2 units per second along the start-to-end direction whatever the stage,
		// and SunPosition resets them on the next load.
		suns.transform.position += sunsDirection * Time.deltaTime * 2;
	}

	private void SunPosition()
	{
		if (BM3 == this)
		{
			suns.transform.parent = Camera.main.transform;
			// Each stage advances a fifth of the way: stage 1 sits at the start, stage 3 at 40
			// percent and stage 6 at the end. Only the registered instance runs this, because a
			// duplicate never looks up suns in Awake.
			suns.transform.localPosition = sunsStartPosition + (sunsEndPosition - sunsStartPosition) / 5 * (GM.Instance.getStageId() - 1);
		}
	}

	private void GenerateCloudsStart()
	{
		Cloud cloudPrefab = clouds[Random.Range(0, clouds.Length)];
		cloud = null;
		cloud = Instantiate<Cloud>(cloudPrefab);
		cloud.transform.parent = cloudsArea;
		cloud.transform.position = Utils.RandomPosition(Camera.main.transform.Find("CloudSpawnArea"));
		float randomScale = Random.Range(0.8f, 1.2f);
		cloud.transform.localScale = new Vector2(randomScale, randomScale);
		// The integer arguments select the integer overload, so speed is a whole number from 10 to
		// 19.
		cloud.speed = Random.Range(10, 20);
		cloudsGenerated.Add(cloud);
	}

	void Awake()
	{
		if (BM3 == null)
		{
			DontDestroyOnLoad(gameObject);
			BM3 = this;
			suns = Camera.main.transform.Find("Suns");
			sunSkeleton = suns.transform.Find("Sun").GetComponent<SkeletonAnimation>();
			sunSkeleton1 = suns.transform.Find("Sun 1").GetComponent<SkeletonAnimation>();
			if (!GM.Instance.ContainsKeyMainObject("Background"))
			{
				GM.Instance.InitializeMainObjects();
			}
			if (GM.Instance.getMainObject("Background") == null)
			{
				GM.Instance.setMainObject("Background", gameObject);
			}
		}
		else if (BM3 != this)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// beforestart is always set first. Only when start is true does it wait delayStart, play
	/// start, wait a second, then set timeScale before the looping pulse so the new speed applies
	/// to the pulse.
	/// </summary>
	public IEnumerator StartpyramidLicht(SkeletonAnimation pyramidLichtSkeletonAnimation, float delayStart, float pyramidTimeScale, bool start)
	{
		pyramidLichtSkeletonAnimation.state.SetAnimation(0, "beforestart", false);
		if(start)
		{
			yield return new WaitForSeconds(delayStart);
			pyramidLichtSkeletonAnimation.state.SetAnimation(0, "start", false);
			yield return new WaitForSeconds(1f);
			pyramidLichtSkeletonAnimation.timeScale = pyramidTimeScale;
			pyramidLichtSkeletonAnimation.state.SetAnimation(0, "pulse", true);
		}
	}

	void OnLevelWasLoaded()
	{
		SunPosition();
	}

	public void TweenSunsAlpha(float fromAlpha, float toAlpha, float time)
	{
		// LeanTween.value passes each interpolated value to SunsAlpha, which sets both sun
		// skeletons to the same alpha.
		LeanTween.value(gameObject, SunsAlpha, fromAlpha, toAlpha, time);
	}

	void SunsAlpha(float amount)
	{ 	
		sunSkeleton.skeleton.a = amount;
		sunSkeleton1.skeleton.a = amount;
	}

	void Start()
	{
		cloudsArea = transform.Find("CloudsArea");
		sunsStartPosition = Camera.main.transform.Find("StartSunPosition").localPosition;
		sunsEndPosition = Camera.main.transform.Find("EndSunPosition").localPosition;
		// The direction has to exist before SunPosition runs and before Update starts moving the
		// suns.
		sunsDirection = (sunsEndPosition - sunsStartPosition).normalized;
		SunPosition();

		for (int i = 0; i < 11; i++)
		{
			GenerateCloudsStart();
		}

		float time = 1f;
		StartCoroutine(StartpyramidLicht(pyramidLicht1, 1f * time, 1.7f, true));
		StartCoroutine(StartpyramidLicht(pyramidLicht2, 2f * time, 1.5f, true));
		StartCoroutine(StartpyramidLicht(pyramidLicht3, 3f * time, 1f, true));
		// Lights 4 and 5 only get beforestart, because their start flag is false and their delays
		// are never waited on.
		StartCoroutine(StartpyramidLicht(pyramidLicht4, 4f * time, 1f, false));
		StartCoroutine(StartpyramidLicht(pyramidLicht5, 5f * time, 1f, false));
	}

	void Update()
	{
		SunMovement();
	}
}
