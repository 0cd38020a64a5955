// The rules of the game's own classes that the jobs rest on and that no job test reaches alone.
using System.Linq;
using Xunit;

public class RulesTests : GameTest
{
    [Fact]
    public void SpawnTableKeepsHeaderOrderAndTypesItsCells()
    {
        var rows = CSVReader.Read("CSVSpawns/normal");
        var first = rows[0];
        Assert.Equal(new[] { "Enemy", "Level", "Stage", "1", "2" }, first.Keys.Take(5));
        Assert.Equal("WurstZombie", first["Enemy"]);
        Assert.Equal(1.1f, first["Level"]);
        Assert.Equal(1, first["Stage"]);
        Assert.Equal(0, first["1"]);
        Assert.Equal("", first["2"]);
    }
}
