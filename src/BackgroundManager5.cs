/*
 * Drives the animated neon, laser and disco decoration of the level 5 backgrounds in time with the
 * music beat, and scrolls a comet across the sky. Start collects the SkeletonAnimation of each
 * child under several Level groups into per-kind lists, staggers the standing neons' starting
 * colors and, on level 5.2, gives the slide neons a fixed color sequence. Each frame Update polls
 * Utils.beatCount; when it has changed, attachments are swapped on those lists by even,
 * every-third and every-sixth beat, and then the comet moves. The single attachmentsForSlots list
 * is shared scratch space for the attachment-picking helpers.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class BackgroundManager5 : BackgroundManager
{
	/// <summary>
	/// Singleton handle set by the first instance to wake; later instances destroy themselves in
	/// Awake.
	/// </summary>
	public static BackgroundManager5 BM5;

	/// <summary>
	/// Running count of standing neons, used in Start to offset each one's starting color.
	/// </summary>
	int neonNumber;

	public float gateSpeed;

	public float cometSpeed;
	Transform comet;
	/// <summary>
	/// Area from which the comet's new height is picked each time it wraps back to the right.
	/// </summary>
	Transform cometPostionY;


	List<SkeletonAnimation> standingNeons = new List<SkeletonAnimation>();


	List<SkeletonAnimation> neonSets = new List<SkeletonAnimation>();


	List<SkeletonAnimation> discoPods = new List<SkeletonAnimation>();


	List<SkeletonAnimation> longNeons = new List<SkeletonAnimation>();


	List<SkeletonAnimation> laserStraightLights = new List<SkeletonAnimation>();


	List<SkeletonAnimation> laserMovingLights = new List<SkeletonAnimation>();


	List<SkeletonAnimation> slideNeons = new List<SkeletonAnimation>();


	/// <summary>
	/// Scratch list that each helper clears and refills with the slot's attachment names from the
	/// default skin, so its contents are only meaningful within one call.
	/// </summary>
	List<string> attachmentsForSlots = new List<string>();

	List<string> attachmentsForSlotsDiscoSet = new List<string> {"Red", "Green", "Yellow", "Blue"};

	/// <summary>
	/// Cycle Green to Blue to Yellow to Red and back to Green; on every beat each slide neon moves
	/// one step along it.
	/// </summary>
	Dictionary<string, string> slideNeonsOrder = new Dictionary<string, string>
	{
		{"Short_Light_Green", "Short_Light_Blue"},
		{"Short_Light_Blue", "Short_Light_Yellow"},
		{"Short_Light_Yellow", "Short_Light_Red"},
		{"Short_Light_Red", "Short_Light_Green"}
	};

	/// <summary>
	/// Each disco order maps every color to a different one: order 1 steps Red, Green, Blue,
	/// Yellow, order 3 walks that cycle backwards, and order 2 swaps Red with Blue and Green with
	/// Yellow.
	/// </summary>
	Dictionary<string, string> discoSetOrder1 = new Dictionary<string, string>
	{
		{"Red", "Green"},
		{"Green", "Blue"},
		{"Blue", "Yellow"},
		{"Yellow", "Red"}
	};

	Dictionary<string, string> discoSetOrder2 = new Dictionary<string, string>
	{
		{"Red", "Blue"},
		{"Green", "Yellow"},
		{"Blue", "Red"},
		{"Yellow", "Green"}
	};

	Dictionary<string, string> discoSetOrder3 = new Dictionary<string, string>
	{
		{"Red", "Yellow"},
		{"Green", "Red"},
		{"Blue", "Green"},
		{"Yellow", "Blue"}
	};

	[HideInInspector]
	int beatCountLast;




	//Awake is always called before any Start functions
	void Awake()
	{

		//Check if instance already exists
		if (BM5 == null) {
			//if not, set instance to this
			DontDestroyOnLoad(gameObject);
			// The kept instance survives scene loads and registers itself in GM as the Background
			// main object when that entry is missing or null.
			BM5 = this;

			//doest main objects have background?
			if (!GM.Instance.ContainsKeyMainObject ("Background")) {
				//initialize
				GM.Instance.InitializeMainObjects ();
			}

			//if background is null, set it
			if (GM.Instance.getMainObject ("Background") == null) {
				GM.Instance.setMainObject ("Background", this.gameObject);
			}

		}else if(BM5 != this){

			Destroy(gameObject);    
		}

	}

	/// <summary>
	/// Appends the SkeletonAnimation of each direct child of the named group in hierarchy order;
	/// the group must exist, and a child without the component adds null.
	/// </summary>
	private void AddNeonsToList(List<SkeletonAnimation> neonList, string transformLocation)
	{
		Transform neonsObject = transform.Find (transformLocation);
		
		foreach (Transform child in neonsObject) {
			SkeletonAnimation skeleton = child.GetComponent<SkeletonAnimation> ();
			neonList.Add (skeleton);
		}
	}


	// Use this for initialization
	void Start () 
	{	
		Transform neonsObject = transform.Find ("Level/StandingNeons");

		foreach (Transform child in neonsObject) {
			SkeletonAnimation skeleton = child.GetComponent<SkeletonAnimation> ();
			standingNeons.Add (skeleton);
			// Incremented before use, so the first neon gets 1: with four attachments, neons one
			// to five start at indices 1, 2, 3, 0 and 1.
			neonNumber++;
			StartNeonAttachment (skeleton, neonNumber, "standing neon working");
		}

		AddNeonsToList (neonSets, "Level/NeonSets");
		AddNeonsToList (longNeons, "Level/LongNeons");
		AddNeonsToList (laserStraightLights, "Level/LaserStraightLights");
		AddNeonsToList (laserMovingLights, "Level/LaserMovingLights");

		// Disco pods and slide neons are collected only on their own level; elsewhere their lists
		// stay empty and the beat helpers loop over nothing.
		if (Utils.CurrentLevel () == "5.1") {
			AddNeonsToList (discoPods, "Level/DiscoPods");
		}

		if (Utils.CurrentLevel () == "5.2") {
			AddNeonsToList (slideNeons, "Level/SlideNeons");
			// Assigns Green, Blue, Yellow, Red repeating from index 0, so neighbours sit one step
			// apart in slideNeonsOrder and the colors seem to travel as all advance together; this
			// needs at least eight children.
			slideNeons[7].skeleton.SetAttachment("Short_Light", "Short_Light_Red");
			slideNeons[6].skeleton.SetAttachment("Short_Light", "Short_Light_Yellow");
			slideNeons[5].skeleton.SetAttachment("Short_Light", "Short_Light_Blue");
			slideNeons[4].skeleton.SetAttachment("Short_Light", "Short_Light_Green");
			slideNeons[3].skeleton.SetAttachment("Short_Light", "Short_Light_Red");
			slideNeons[2].skeleton.SetAttachment("Short_Light", "Short_Light_Yellow");
			slideNeons[1].skeleton.SetAttachment("Short_Light", "Short_Light_Blue");
			slideNeons[0].skeleton.SetAttachment("Short_Light", "Short_Light_Green");


		}

		comet = transform.Find ("Level/Comet");
		cometPostionY = transform.Find ("Level/CometPositionY");
	}

	void OnLevelWasLoaded () 
	{

	}

	/// <summary>
	/// Picks a random attachment different from the current one by listing the slot's names,
	/// removing the current name and choosing among the rest, so the slot needs at least two
	/// attachments; when modulo is 0 it also restarts the working animation.
	/// </summary>
	private void RandomAttachment(SkeletonAnimation neonSkeleton, string slotName, int modulo)
	{
		attachmentsForSlots.Clear ();

		if (modulo == 0) {
			neonSkeleton.state.SetAnimation (0, "standing neon working", true);
		}

		neonSkeleton.skeleton.Data.DefaultSkin.FindNamesForSlot (neonSkeleton.skeleton.FindSlotIndex (slotName), attachmentsForSlots);
		string currentAttachment = neonSkeleton.skeleton.FindSlot (slotName).attachment.ToString ();
		int currentIndex = Utils.FindObjectInStringList (currentAttachment, attachmentsForSlots);
		attachmentsForSlots.RemoveAt (currentIndex);
		int newIndex = Random.Range (0, attachmentsForSlots.Count);
		neonSkeleton.skeleton.SetAttachment (slotName, attachmentsForSlots [newIndex]);
	}

	/// <summary>
	/// Advances the slot one step along slideNeonsOrder; the current attachment name must be one of
	/// its keys.
	/// </summary>
	private void RandomSlideNeonAttachment(SkeletonAnimation neonSkeleton, string slotName, int modulo)
	{
		if (modulo == 0) {
			neonSkeleton.state.SetAnimation (0, "short neon working", true);
		}
		string currentAttachment = neonSkeleton.skeleton.FindSlot (slotName).attachment.ToString ();
		neonSkeleton.skeleton.SetAttachment (slotName, slideNeonsOrder[currentAttachment]);
	}

	/// <summary>
	/// Route 0 uses order 1, route 1 order 2 and any other value order 3; currentColor must be one
	/// of the four color keys.
	/// </summary>
	private string newAttachmentColor(string currentColor, int random)
	{
		string stringAttachmentColor = "Blue";

		if (random == 0) {
			stringAttachmentColor = discoSetOrder1[currentColor];
		} else if (random == 1) {
			stringAttachmentColor = discoSetOrder2[currentColor];
		} else {
			stringAttachmentColor = discoSetOrder3[currentColor];
		}

		return stringAttachmentColor;
	}

	private void RandomDiscoSetAttachment(SkeletonAnimation neonSkeleton)
	{
		List<string> attachmentsForDiscoSet = new List<string>();
		attachmentsForDiscoSet = attachmentsForSlotsDiscoSet;
		string slotNameArm;
		neonSkeleton.state.SetAnimation (0, "neon set active", true);
		// One route is drawn per call and used for all five arms, so the arms of one set shift by
		// the same pattern.
		int rndSlotRoute = Random.Range (0, 3);

		slotNameArm = "Neon_Set_Arm_1";
		// The fifth underscore-separated part of the name is the color: for Neon_Set_Arm_1_Red it
		// is Red, and with route 0 the arm becomes Neon_Set_Arm_1_Green.
		neonSkeleton.skeleton.SetAttachment (slotNameArm,  slotNameArm + "_" + newAttachmentColor(neonSkeleton.skeleton.FindSlot (slotNameArm).attachment.ToString().Split('_')[4], rndSlotRoute));

		slotNameArm = "Neon_Set_Arm_2";
		neonSkeleton.skeleton.SetAttachment (slotNameArm, slotNameArm + "_" + newAttachmentColor(neonSkeleton.skeleton.FindSlot (slotNameArm).attachment.ToString().Split('_')[4], rndSlotRoute));

		slotNameArm = "Neon_Set_Arm_3";
		neonSkeleton.skeleton.SetAttachment (slotNameArm, slotNameArm + "_" + newAttachmentColor(neonSkeleton.skeleton.FindSlot (slotNameArm).attachment.ToString().Split('_')[4], rndSlotRoute));

		slotNameArm  = "Neon_Set_Arm_4";
		neonSkeleton.skeleton.SetAttachment (slotNameArm, slotNameArm + "_" + newAttachmentColor(neonSkeleton.skeleton.FindSlot (slotNameArm).attachment.ToString().Split('_')[4], rndSlotRoute));

		slotNameArm = "Neon_Set_Arm_5";
		neonSkeleton.skeleton.SetAttachment (slotNameArm, slotNameArm + "_" + newAttachmentColor(neonSkeleton.skeleton.FindSlot (slotNameArm).attachment.ToString().Split('_')[4], rndSlotRoute));
	}

	/// <summary>
	/// Same pick-another-color rule as RandomAttachment; a null animationName changes only the
	/// color and leaves the running animation alone.
	/// </summary>
	private void RandomAttachmentNotThisOne(SkeletonAnimation neonSkeleton, string slotName, string animationName)
	{
		attachmentsForSlots.Clear ();
		neonSkeleton.skeleton.Data.DefaultSkin.FindNamesForSlot (neonSkeleton.skeleton.FindSlotIndex (slotName), attachmentsForSlots);
		string currentAttachment = neonSkeleton.skeleton.FindSlot (slotName).attachment.ToString ();
		int currentIndex = Utils.FindObjectInStringList (currentAttachment, attachmentsForSlots);
		attachmentsForSlots.RemoveAt (currentIndex);
		int newIndex = Random.Range (0, attachmentsForSlots.Count);
		neonSkeleton.skeleton.SetAttachment (slotName, attachmentsForSlots [newIndex]);
		if (animationName != null) {
			neonSkeleton.state.SetAnimation (0, animationName, true);
		}
	}

	private void RandomNeonAttachments(int modulo)
	{
		for (int i = 0; i < standingNeons.Count; i++) {
			RandomAttachment (standingNeons [i], "Standing_Neon", modulo);
		}
	}

	private void RandomDiscoSetAttachments()
	{
		for (int i = 0; i < neonSets.Count; i++) {
			RandomDiscoSetAttachment (neonSets [i]);
		}	
	}

	private void RandomSlideNeonsAttachments(int modulo)
	{
		for (int i = 0; i < slideNeons.Count; i++) {
			RandomSlideNeonAttachment (slideNeons [i], "Short_Light", modulo);
		}	
	}

	private void RandomAttachmentsNotThisOne(List<SkeletonAnimation> neonList, string slotName, string animationName)
	{
		for (int i = 0; i < neonList.Count; i++) {
			RandomAttachmentNotThisOne (neonList [i], slotName, animationName);
		}
	}

	/// <summary>
	/// The starting Standing_Neon attachment is neonNumber modulo the number of names in that slot.
	/// </summary>
	private void StartNeonAttachment(SkeletonAnimation neonSkeleton, int neonNumber, string startAnimation)
	{
		attachmentsForSlots.Clear ();
		neonSkeleton.skeleton.Data.DefaultSkin.FindNamesForSlot (neonSkeleton.skeleton.FindSlotIndex ("Standing_Neon"), attachmentsForSlots);
		int index = neonNumber % attachmentsForSlots.Count;
		neonSkeleton.skeleton.SetAttachment ("Standing_Neon", attachmentsForSlots [index]);
	}

	private void BeatChange()
	{
		if (beatCountLast != Utils.beatCount ()) {
			int bC = Utils.beatCount ();

			int b2 = bC % 2;
			int b3 =  bC% 3;
			// On beats that are multiples of 6, b3 is also 0, and the moving lasers change twice:
			// first with no animation, then with "moving".
			int b6 = bC % 6;

			// Standing neons recolor on every beat and restart their animation only on even beats;
			// slide neons follow the same rule.
			RandomNeonAttachments (b2);
			if (Utils.CurrentLevel () == "5.1") {
				RandomAttachmentsNotThisOne (discoPods, "Pod Color", null);
			}

			if (Utils.CurrentLevel () == "5.2") {
				RandomSlideNeonsAttachments (b2);
			}
			// Even beats recolor disco sets, long neons and straight lasers and restart their
			// animations, while odd beats only recolor the long neons.
			if (b2 == 0) {
				RandomDiscoSetAttachments ();
				RandomAttachmentsNotThisOne (longNeons, "neon_long", "long neon working");
				RandomAttachmentsNotThisOne (laserStraightLights, "Light_Color", "straight");
			} else {
				RandomAttachmentsNotThisOne (longNeons, "neon_long", null);
			}
			// Odd multiples of three, such as 3 and 9, only recolor the moving lasers.
			if (b3 == 0) {
				RandomAttachmentsNotThisOne (laserMovingLights, "Light_Color", null);
			}
			if (b6 == 0) {
				RandomAttachmentsNotThisOne (laserMovingLights, "Light_Color", "moving");
			}



			beatCountLast = bC;
		}
	}

	private void CometMovement()
	{
		// The comet drifts by cometSpeed per second, so the wrap below only happens when
		// cometSpeed is negative.
		if(comet.transform.position.x > -1500f)
		{
			comet.transform.position += new Vector3(cometSpeed,0f,0f) * Time.deltaTime;
		}
		else
		{
			// Jumps 13000 units right and takes a new random height, e.g. x -1510 becomes 11490.
			comet.transform.position = new Vector3(comet.transform.position.x + 13000f, Utils.RandomPosition(cometPostionY).y, comet.transform.position.z);
		}
	}


	// Update is called once per frame
	void Update () 
	{
		BeatChange ();
		CometMovement ();
	}
}
