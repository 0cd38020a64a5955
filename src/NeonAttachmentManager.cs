/*
 * Swaps neon attachments on this object's Spine skeleton, giving each slot a random attachment
 * other than its current one. RandomAttachments picks the slots by the first true flag of isClaw,
 * isLaser or isBooth, and relies on Start having fetched the SkeletonAnimation.
 */
using UnityEngine;
using Spine.Unity;
using System;
using System.Collections.Generic;

public class NeonAttachmentManager : MonoBehaviour {

	public bool isClaw,isLaser,isBooth;
	private SkeletonAnimation neonSkeleton;
	public NeonAttachmentManager ()
	{
	}
	
	private void Start ()
	{
		neonSkeleton = GetComponent<SkeletonAnimation> ();
	}

	private void RandomAttachmentNotThisOne(String slotName)
	{
		var slotAttachmentNames = new List<String> ();
		slotAttachmentNames.Clear ();
		
		if (isLaser) {
			// Laser turrets list names from the skeleton's active skin, others from the default
			// skin.
			neonSkeleton.skeleton.skin.FindNamesForSlot (neonSkeleton.skeleton.FindSlotIndex (slotName), slotAttachmentNames);
		} else {
			neonSkeleton.skeleton.Data.DefaultSkin.FindNamesForSlot (neonSkeleton.skeleton.FindSlotIndex (slotName), slotAttachmentNames);
		}
		String lastSetneon = neonSkeleton.skeleton.FindSlot (slotName).attachment.ToString ();
		
		int i = Utils.FindObjectInStringList (lastSetneon, slotAttachmentNames);
		
		// Dropping the current name keeps it from being picked again: of three names two remain,
		// and Random.Range(0, 2) picks index 0 or 1.
		slotAttachmentNames.RemoveAt (i);
		int rand = UnityEngine.Random.Range (0, slotAttachmentNames.Count);
		neonSkeleton.skeleton.SetAttachment (slotName, slotAttachmentNames [rand]);
	}
	public void RandomAttachments ()
	{
		if (isClaw) {
			RandomAttachmentNotThisOne ("Neon1");
			RandomAttachmentNotThisOne ("Neon2");
			RandomAttachmentNotThisOne ("Neon3");
		} else if (isLaser) {
			RandomAttachmentNotThisOne ("Turret_Neon");
			RandomAttachmentNotThisOne ("Turret_Neon2");
		} else if (isBooth) {
			RandomAttachmentNotThisOne ("neon1");
			RandomAttachmentNotThisOne ("neon2");
			RandomAttachmentNotThisOne ("neon3");
			RandomAttachmentNotThisOne ("neon4");
		}
	}
	private void Update ()
	{
		
	}

}
