/*
 * Captures one bullet or explosion hit as a serializable record. The constructor copies the
 * caller's values and also reads global state at that moment: the stage ID and multiplier from GM,
 * and Time.time. A HitData must therefore be built when the hit happens, not later. Of the two
 * positions, only the x components are kept.
 */
using UnityEngine;

[System.Serializable]
public class HitData
{
    public bool isExplosion;
    public int stage;
    public float time;
    public float multiplikator;
    public float startPositionX;
    public float positionX;
    public string collider;
    public string tag;
    public bool killed;
    public string score;
    public bool lichtRein;
    public bool nearDeathExperience;
    public string objectiveInfo;
    public bool fastkillAchieved;
    public bool headshotComboMaxAchieved;

    public HitData
    (
        bool isExplosionHit,
        Vector3 bulletStartPosition,
        Vector3 hitPosition,
        string hitCollider,
        string hitTag,
        bool hitKilled,
        string hitScore,
        bool lichtRein,
        bool hitNearDeathExperience,
        string additionalObjectiveInfo
    )
    {
        this.isExplosion = isExplosionHit;
        this.stage = GM.Instance.getStageId();
        this.time = Time.time;
        this.multiplikator = GM.Instance.getMultiplikator();
        this.startPositionX = bulletStartPosition.x;
        this.positionX = hitPosition.x;
        this.collider = hitCollider;
        this.tag = hitTag;
        this.killed = hitKilled;
        this.score = hitScore;
        this.lichtRein = lichtRein;
        this.nearDeathExperience = hitNearDeathExperience;
        this.objectiveInfo = additionalObjectiveInfo;
        // Both achievement flags start false, and nothing in this class sets them, so a caller has
        // to set them after construction.
        this.fastkillAchieved = false;
        this.headshotComboMaxAchieved = false;
    }

}
