/// <summary>
/// Stores a type string and the stage ID that is current when it is constructed.
/// </summary>
[System.Serializable]
public class NoLicht
{
    public string type;
    public int stage;

    public NoLicht(string newType)
    {
        type = newType;
        stage = GM.Instance.getStageId();
    }
}
