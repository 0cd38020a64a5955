/// <summary>
/// Stores the used power slot and the stage ID that is current when it is constructed.
/// </summary>
[System.Serializable]
public class UsedPowerup
{
    public int powerSlot;
    public int stage;

    public UsedPowerup(int usedPowerSlot)
    {
        powerSlot = usedPowerSlot;
        stage = GM.Instance.getStageId();
    }
}
