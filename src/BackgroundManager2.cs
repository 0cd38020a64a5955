/*
 * Builds the sea-ice background and keeps a single instance of it alive across scene loads, with
 * the same registration and duplicate handling as the other background managers. Start fills three
 * floe lanes (close, middle, far) with randomly placed floes that keep a random minimum spacing
 * within their lane. On level 2.2 it also adds 300 stars. The per-lane lists let
 * ClearIceFloeTweens halt every accepted floe, slide it sideways during a stage change and restore
 * its lane speed afterwards. IceBergsDrift does a slower, delayed slide of the icebergs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundManager2 : BackgroundManager
{

	public static BackgroundManager2 BM2;
	public GameObject starPrefab;
	public GameObject sortingChange;
	public IceFloe[] iceFloes;
	private IceFloe iceFloe;
	public float iceFloeFarSpeed, iceFloeMiddleSpeed, iceFloeCloseSpeed, iceFloeFarDensity, iceFloeMiddleDensity, iceFloeCloseDensity;
	public GameObject fog;
	public float xDifference, timeDifference, minAlpha, timeAlpha;
	public GameObject closeIceBerg, middleIceBerg, farIceBerg, seaWave1, seaWave2;
	private List<GameObject> stars = new List<GameObject>();
	private List<IceFloe> iceFloesGeneratedClose = new List<IceFloe>();
	private List<IceFloe> iceFloesGeneratedMiddle = new List<IceFloe>();
	private List<IceFloe> iceFloesGeneratedFar = new List<IceFloe>();

	void GenerateStar()
	{
		GameObject star = Instantiate<GameObject>(starPrefab, new Vector3(0, 0, 0), Quaternion.identity);
		star.transform.localPosition = Utils.RandomPosition(gameObject.transform.Find("StarSpawnArea"));
		// Parenting keeps the spawn world position, and z is then set to 10 in this object's
		// space.
		star.transform.parent = transform;
		star.GetComponent<Renderer>().sortingLayerName = "Background";
		star.GetComponent<Renderer>().sortingOrder = 1;
		// Scale lies between 0 and 0.8 and is mostly small. For example, a draw of 0.25 gives 0.4.
		float randomSaclae = (1 - Mathf.Sqrt(Random.Range(0.0f, 1.0f))) * 0.8f;
		star.transform.localPosition = new Vector3(star.transform.localPosition.x, star.transform.localPosition.y, 10.0f);
		star.transform.localScale = new Vector2(randomSaclae, randomSaclae);
		// Stars are kept in this list so that ChangeStarsSoritingLayer can later move them to
		// another layer.
		stars.Add(star);
	}

	public void ChangeStarsSoritingLayer(string layerName)
	{
		for (int i = 0; i < stars.Count; i++)
		{
			stars[i].GetComponent<Renderer>().sortingOrder = 1;
			stars[i].GetComponent<Renderer>().sortingLayerName = layerName;
		}
	}

	/// <summary>
	/// Makes one attempt at a floe in the given lane. The attempt is dropped if the floe lands
	/// within minDistance of any floe already accepted in the same list, so the densities count
	/// attempts rather than floes.
	/// </summary>
	void GenerateIceFloeStart(string lane, float minDistance, float iceFloeScale, float floeSpeed, List<IceFloe> iceFloesGenerated)
	{
		IceFloe iceFloePrefab = iceFloes[Random.Range(0, iceFloes.Length)];
		iceFloe = null;
		iceFloe = Instantiate<IceFloe>(iceFloePrefab);
		// The parent is set first, so the world position taken from the lane area is kept and the
		// camera x offset is then added in SeaIceArea space.
		iceFloe.transform.parent = transform.Find("SeaIceArea");
		iceFloe.transform.position = Utils.RandomPosition(transform.Find("SeaIceArea/" + lane));
		iceFloe.transform.localPosition += new Vector3(Camera.main.transform.position.x, 0, 0);
		iceFloe.transform.localRotation = Quaternion.Euler(0, Random.Range(0, 2) * 180, 0);
		iceFloe.transform.localScale = new Vector2(iceFloeScale, iceFloeScale);
		bool tooClose = false;
		for (int i = 0; i < iceFloesGenerated.Count; i++)
		{
			// Vector2.Distance ignores z, so only x and y spacing matters.
			float distance = Vector2.Distance(iceFloe.transform.position, iceFloesGenerated[i].transform.position);
			if (distance < minDistance)
			{
				Destroy(iceFloe.gameObject);
				tooClose = true;
				break;
			}
		}
		// Only accepted floes are stored and given a speed, while rejected ones were already
		// destroyed.
		if (!tooClose)
		{
			iceFloesGenerated.Add(iceFloe);
			iceFloe.speed = floeSpeed;
		}
	}

	void Awake()
	{
		if (BM2 == null)
		{
			DontDestroyOnLoad(gameObject);
			BM2 = this;
			if (!GM.Instance.ContainsKeyMainObject("Background"))
			{
				GM.Instance.InitializeMainObjects();
			}
			if (GM.Instance.getMainObject("Background") == null)
			{
				GM.Instance.setMainObject("Background", gameObject);
			}
		}
		else if (BM2 != this)
		{
			Destroy(gameObject);
		}
	}

	IEnumerator MoveFloe(float delay, IceFloe iceFloeToStart, float floeSpeed)
	{
		yield return new WaitForSeconds(delay);
		iceFloeToStart.speed = floeSpeed;
	}
	/// <summary>
	/// For each lane, speed is zeroed and x is tweened by -100 (close), +100 (middle) or +500 (far)
	/// over changeStageTime. MoveFloe restores the lane speed after that same time, so the floe's
	/// own speed resumes only when its slide ends.
	/// </summary>
	public void ClearIceFloeTweens(float changeStageTime)
	{
		for (int i = 0; i < iceFloesGeneratedClose.Count; i++)
		{
			iceFloesGeneratedClose[i].speed = 0;
			LeanTween.moveX(iceFloesGeneratedClose[i].gameObject, iceFloesGeneratedClose[i].transform.position.x - 100f, changeStageTime).setEase(LeanTweenType.easeInOutSine);
			StartCoroutine(MoveFloe(changeStageTime, iceFloesGeneratedClose[i], iceFloeCloseSpeed));
		}
		for (int i = 0; i < iceFloesGeneratedMiddle.Count; i++)
		{
			iceFloesGeneratedMiddle[i].speed = 0;
			LeanTween.moveX(iceFloesGeneratedMiddle[i].gameObject, iceFloesGeneratedMiddle[i].transform.position.x + 100f, changeStageTime).setEase(LeanTweenType.easeInOutSine);
			StartCoroutine(MoveFloe(changeStageTime, iceFloesGeneratedMiddle[i], iceFloeMiddleSpeed));
		}
		for (int i = 0; i < iceFloesGeneratedFar.Count; i++)
		{
			iceFloesGeneratedFar[i].speed = 0;
			LeanTween.moveX(iceFloesGeneratedFar[i].gameObject, iceFloesGeneratedFar[i].transform.position.x + 500f, changeStageTime).setEase(LeanTweenType.easeInOutSine);
			StartCoroutine(MoveFloe(changeStageTime, iceFloesGeneratedFar[i], iceFloeFarSpeed));
		}
	}

	/// <summary>
	/// After the delay, any running tweens on all three icebergs are cancelled. The middle one then
	/// slides 200 units left and the close one 800 units left, over 350 seconds. The far one is
	/// only stopped.
	/// </summary>
	public IEnumerator IceBergsDrift(float delay)
	{
		yield return new WaitForSeconds(delay);

		LeanTween.cancel(farIceBerg);
		LeanTween.cancel(middleIceBerg);
		LeanTween.cancel(closeIceBerg);
		LeanTween.moveX(middleIceBerg, middleIceBerg.transform.position.x - 200f, 350f);
		LeanTween.moveX(closeIceBerg, closeIceBerg.transform.position.x - 800f, 350f);
	}

	void Start()
	{
		// Density fields are floats, so a value like 3.5 gives four attempts (i = 0 to 3). Each
		// call draws its own spacing, larger for closer lanes: 250 to 400, 120 to 200 and 80 to
		// 120.
		for (int i = 0; i < iceFloeCloseDensity; i++)
		{
			GenerateIceFloeStart("LaneClose", Random.Range(250f, 400f), 1.0f, iceFloeCloseSpeed, iceFloesGeneratedClose);
		}
		for (int i = 0; i < iceFloeMiddleDensity; i++)
		{
			GenerateIceFloeStart("LaneMiddle", Random.Range(120f, 200f), 0.6f, iceFloeMiddleSpeed, iceFloesGeneratedMiddle);
		}
		for (int i = 0; i < iceFloeFarDensity; i++)
		{
			GenerateIceFloeStart("LaneFar", Random.Range(80f, 120f), 0.25f, iceFloeFarSpeed, iceFloesGeneratedFar);
		}
		if (Utils.CurrentLevel() == "2.2")
		{
			for (int i = 0; i < 300; i++)
			{
				GenerateStar();
			}
		}
	}
	void Update()
	{

	}
}
