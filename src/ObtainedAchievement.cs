/// <summary>
/// Records an achievement together with its stage and its base points. The points are multiplied by
/// GM's multiplier at construction; for example, 100 base points at a multiplier of 2.5 give 250
/// multipliedPoints.
/// </summary>
[System.Serializable]
public class ObtainedAchievement
{
    public string name;
    public int stage;
    public float multiplikator;
    public float basePoints;
    public float multipliedPoints;

    public ObtainedAchievement(string achievementName, float achievementBasePoints)
    {
        name = achievementName;
        stage = GM.Instance.getStageId();
        multiplikator = GM.Instance.getMultiplikator();
        basePoints = achievementBasePoints;
        multipliedPoints = achievementBasePoints * GM.Instance.getMultiplikator();
    }
}
