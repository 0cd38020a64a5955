using System.Collections.Generic;
using System;
using UnityEngine;

//Achievements:
//  Save file points to them via their localsKey

//  Info for ranking: The higher the rank, the rarer the achievement
[System.Serializable]
public class ArtifactsData : ScriptableObject
{
    [SerializeField]
    public List<Artifact> artifacts = new List<Artifact>();
}

[System.Serializable]
public class Artifact
{
    public enum types {conditional, power, achievement};

    //NOTE TO SELF: MAKE SURE TO NEVER CHANGE THE LOCAL KEY! OTHERWISE SAVING BREAKS

    public string name;
    public string localsKey;    //For saving the status of this achievement
    public int rank;
    public string goal; //String of what to fulfill to unlock the achievement
    public types type;  //Is it something the player has done or has it to do
    public Sprite picture;

    /// <summary>
    /// Derived by AdjustRank, so it is hidden from the inspector.
    /// </summary>
    [HideInInspector]
    public float rankAdjusted;

    /// <summary>
    /// Adds a random fraction in [0, 1], so equal ranks get distinct values; rank 3 becomes
    /// anything from 3.0 to 4.0.
    /// </summary>
    public void AdjustRank()
    {
        this.rankAdjusted = rank + UnityEngine.Random.Range(0f, 1f);
    }
}
