// Mining asteroids with a Mine, in the example's level scene.
using UnityEngine;
using Xunit;

public class MiningTests
{
    /// <summary>
    /// Callers wait for construction themselves.
    /// </summary>
    private static PowerControl BuildMine()
    {
        Play.Start(2);
        Play.BuildBesideNode("StartBuildMine");
        return Play.Node("Mine1");
    }

    [Fact]
    public void ALinkedMineMinesItsAsteroidsUntilTheyAreEmpty()
    {
        PowerControl mine = BuildMine();
        // Seven minerals let Asteroid1 run dry well within the 20-second wait below.
        Play.Do("set Asteroid1 MineralsAvailable 7", "wait 1");
        Assert.Equal(2, mine.GetComponent<MineControl>().NumNear);
        LineRenderer beam = mine.transform.Find("Beam1").GetComponent<LineRenderer>();
        // The first beam ends at the asteroid at 5,3.
        Assert.Equal(new Vector3(5, 3, 0), beam.GetPosition(1));

        Play.Do("wait 20");
        Asteroid rock = Play.Find<Asteroid>("Asteroid1");
        Assert.Equal(0, rock.MineralsAvailable);
        Assert.Equal(Color.gray, rock.GetComponent<SpriteRenderer>().color);
        // The total mined is Asteroid1's 7 plus whatever Asteroid2 lost from its 500.
        Assert.Equal(7 + 500 - Play.Find<Asteroid>("Asteroid2").MineralsAvailable, Persist.Instance.TotalMinerals);
        // The balance ends exactly 55 above the total mined.
        Assert.Equal(55 + Persist.Instance.TotalMinerals, Persist.Instance.Minerals);
        // More than 7 shows Asteroid2 was mined too.
        Assert.True(Persist.Instance.TotalMinerals > 7);
    }

    [Fact]
    public void AMineTakesTheSixNearestAsteroidsOnly()
    {
        Play.Start(2);
        GameObject rock = GameObject.Find("Asteroid2");
        float[] ys = { 0.5f, 1.5f, -0.5f, 2.6f, -1.5f };
        for (int i = 0; i < ys.Length; i++)
            Object.Instantiate(rock, new Vector3(9.5f, ys[i], 0), Quaternion.identity).name = "Extra" + i;
        Play.BuildBesideNode("StartBuildMine");
        Play.Do("wait 1");
        MineControl mine = Play.Find<MineControl>("Mine1");
        // Seven asteroids lie near the mine at 6,0.5, and only six count.
        Assert.Equal(6, mine.NumNear);
        Assert.Equal("Extra4", mine.AsteroidsNear[5].name);
        // Extra4 at 9.5,-1.5 is 4.03 away and Extra3 at 9.5,2.6 is 4.08 away, so Extra3 is the
        // first one left out.
        Assert.Equal("Extra3", mine.AsteroidsNear[6].name);
        Assert.Null(mine.transform.Find("Beam6"));
    }

    [Fact]
    public void AMineWithoutPowerMinesNothing()
    {
        PowerControl mine = BuildMine();
        Play.Do("wait 8");
        Assert.False(mine.IsBeingBuilt);
        // Power is cut only once the mine is finished, and the total is read after a second so
        // that a load already under way is done.
        Play.Do("set Mine1 LoadRate 0", "set Mine1 Power 0", "wait 1");
        float total = Persist.Instance.TotalMinerals;
        Play.Do("wait 6");
        Assert.Equal(total, Persist.Instance.TotalMinerals);
    }
}
