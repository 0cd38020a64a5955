/// <summary>
/// Stores a cause of death and the stage ID that is current when it is constructed.
/// </summary>
[System.Serializable]
public class Death
{
    public string causeName;
    public int stage;

    public Death(string newCauseName)
    {
        causeName = newCauseName;
        stage = GM.Instance.getStageId();
    }
}
