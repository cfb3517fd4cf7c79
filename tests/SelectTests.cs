// Selecting, inspecting and destroying with the Mouse and the InfoPanel, in the example's level.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SelectTests
{
    [Fact]
    public void ASelectedLaserShowsItsValuesAndIsDestroyedWithItsLinks()
    {
        Play.Start(2);
        Play.BuildBesideNode("StartBuildLaser");
        Play.Do("wait 10");
        Play.Do("click 6 0.5");
        Assert.Equal("Laser", Play.Find<Text>("Title").text);
        Assert.Equal("Power:\nSpeed:\nDamage:\nEnergy:", Play.Find<Text>("Labels").text);
        // The values read power out of 20, then speed 1, damage 5 and energy 2.
        Assert.Equal(Play.Node("Laser1").Power.ToString("0") + "/20\n1\n5\n2", Play.Find<Text>("Values").text);
        Assert.Equal(Play.Node("Laser1").transform, GameObject.Find("SelectorHolder").transform.parent);
        // The range outline is drawn with 12 points.
        Assert.Equal(12, Play.Find<LineRenderer>("SelRange").positionCount);
        GameObject link = Play.Node("Laser1").Links[0];

        Play.Do("press Mouse DestroyButton");
        // Destroying the laser refunds 37 on top of the 20 left.
        Assert.Equal(20 + 37, Persist.Instance.Minerals);
        Assert.Null(GameObject.Find("InfoPanel"));
        Assert.Single(Play.Node("Node0").Links);
        // The link plays link_destroy and is gone a second later, with Node0 left holding one
        // link.
        Assert.Equal("link_destroy", link.GetComponent<Animator>().CurrentState);
        Assert.Equal(1, Persist.Instance.GetKills("Laser"));
        Play.Do("wait 1");
        Assert.Null(GameObject.Find("Laser1"));
        Assert.True(link == null);
        Assert.DoesNotContain(null, Persist.Instance.GameNodes);
        // The explosion from the destroyed laser has gone back to its pool within the second.
        Assert.True(GameObject.Find("PoolExplosion").transform.GetChild(0).gameObject.activeSelf == false);
    }

    [Fact]
    public void AnAsteroidIsShownButNotDestroyedAndNothingSelectedDoesNothing()
    {
        Play.Start(2);
        Play.Do("click 5 3");
        Assert.Equal("Asteroid", Play.Find<Text>("Title").text);
        // The asteroid shows 500 and 500.
        Assert.Equal("500\n500", Play.Find<Text>("Values").text);
        Play.Do("press Mouse DestroyButton");
        // An asteroid cannot be destroyed, and an alert says so.
        Assert.Contains("Err, no!", Play.Messages());
        Assert.NotNull(GameObject.Find("Asteroid1"));

        // A click on empty space at 0,5 clears the selection, so the destroy button does nothing.
        Play.Do("click 0 5", "press Mouse DestroyButton", "wait 0.1");
        Assert.Null(GameObject.Find("InfoPanel"));
        Assert.NotNull(GameObject.Find("Asteroid1"));
        Assert.Equal(100, Persist.Instance.Minerals);
    }

    [Fact]
    public void ADestroyedPowerGenLeavesThePowerTotals()
    {
        Play.Start(2);
        Play.Do("wait 2", "click 0 0");
        // After two seconds the PowerGen shows 10 of 100 power.
        Assert.Equal("10/100\n10", Play.Find<Text>("Values").text);
        Play.Do("press Mouse DestroyButton");
        Assert.Equal(0, Persist.Instance.MaxPowerLevel);
        Assert.Equal(0, Persist.Instance.PowerGenRate);
        Assert.Empty(Persist.Instance.PowerStations);
        // Destroying it empties the power totals and refunds 25 on the 100.
        Assert.Equal(125, Persist.Instance.Minerals);
    }
}
