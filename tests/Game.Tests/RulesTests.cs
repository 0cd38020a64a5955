// The rules of the game's own classes that the scene tests rest on and that no scene test reaches alone.
using System.Linq;
using Xunit;

/// <summary>
/// Checks the CSV spawn reader and the level and stage helpers against a loaded level; Load
/// switches the active level that Utils and GM read.
/// </summary>
public class RulesTests : GameTest
{
    [Fact]
    public void SpawnTableKeepsHeaderOrderAndTypesItsCells()
    {
        var rows = CSVReader.Read("CSVSpawns/normal");
        var first = rows[0];
        Assert.Equal(new[] { "Enemy", "Level", "Stage", "1", "2" }, first.Keys.Take(5));
        Assert.Equal("WurstZombie", first["Enemy"]);
        // Cells are typed as they are read: 1.1 becomes a float, 1 and 0 ints, and an empty cell
        // stays an empty string.
        Assert.Equal(1.1f, first["Level"]);
        Assert.Equal(1, first["Stage"]);
        Assert.Equal(0, first["1"]);
        Assert.Equal("", first["2"]);
    }

    [Fact]
    public void LevelIdsAndBossStagesFollowTheActiveLevel()
    {
        Load("Level_1.2");
        Assert.Equal("1.2", Utils.CurrentLevel());
        Assert.Equal("1", Utils.CurrentEpisode());
        Assert.True(Utils.IsBossLevel());
        // After 1.2 comes 2.1, and after 6.3 there is no next level, so "" comes back.
        Assert.Equal("2.1", Utils.NextLevel("1.2"));
        Assert.Equal("", Utils.NextLevel("6.3"));

        GM.Instance.setStageId(4);
        Assert.Equal("1.2_4", Utils.CurrentLevelStage());
        Assert.False(GM.Instance.isBossStage());
        // Stage 4 of level 1.2 is not a boss stage, but stage 5 is.
        GM.Instance.increaseStageId();
        Assert.True(GM.Instance.isBossStage());

        Load("Level_1.1");
        Assert.False(GM.Instance.isBossStage());
    }
}
