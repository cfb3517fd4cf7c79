// The power network, construction and the HUD, in the example's level scene.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PowerTests
{
    [Fact]
    public void ALaserLinkedThroughANodeIsBuiltAndThenFillsWithPower()
    {
        Play.Start(2);
        Play.BuildBesideNode("StartBuildLaser");
        PowerControl laser = Play.Node("Laser1");
        // The laser is placed at once but is still under construction.
        Assert.True(laser.IsBeingBuilt);
        Play.Do("wait 8");
        Assert.False(Play.Node("Node0").IsBeingBuilt);
        Assert.DoesNotContain(Play.Node("Node0").transform, Persist.Instance.GameNodes);
        Assert.False(laser.IsBeingBuilt);
        // Once built, the laser has no child named _Laser1.
        Assert.Null(laser.transform.Find("_Laser1"));
        Play.Do("wait 12");
        // Twenty seconds in all give the laser at least 10 power.
        Assert.True(laser.Power >= 10);
        // The energy bar fills Power over MaxPower, to three decimals.
        Assert.Equal(laser.Power / laser.MaxPower, laser.transform.Find("HealthCanvas").Find("EnergyBar").GetComponent<Image>().fillAmount, 3);
        Assert.Equal(laser.NormalSprite, laser.MySprite.sprite);
        Assert.True(Play.Node("Node0").Links.All(l => l.GetComponent<Link>().GainRate > 0));

        Assert.Equal("/ 100", Play.Find<Text>("MaxPower").text);
        Assert.Equal("5/pc", Play.Find<Text>("GenRate").text);
        // The clock shows the 20 seconds waited so far.
        Assert.Equal("00:20", Play.Find<Text>("Time").text);
        Assert.Equal("20", Play.Find<Text>("Minerals").text);

        Play.Do("set Laser1 PathToShow 1", "wait 0.1");
        // PathToShow 1 turns Node0's second link green, and 0 turns it back to white.
        Assert.Equal(Color.green, Play.Node("Node0").Links[1].GetComponent<Link>().Line.startColor);
        Play.Do("set Laser1 PathToShow 0", "wait 0.1");
        Assert.Equal(Color.white, Play.Node("Node0").Links[1].GetComponent<Link>().Line.startColor);
        Play.Do("set Node0 PathAutoShow true", "wait 1.1");
        // A second of PathAutoShow must log no error.
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AGeneratorGivesAWholeLoadOrNothingAndStopsAtMaxPower()
    {
        Play.Start(2);
        PowerControl gen = Play.Node("PowerGen");
        gen.Power = 3;
        // The generator holds 3 and cannot give 5, so it gives 0 and keeps all 3.
        Assert.Equal(0, gen.GivePower(5));
        Assert.Equal(3, gen.Power);
        // A request of 3 is met in full, and 3 plus 2 is 5.
        Assert.Equal(5, gen.GivePower(3) + 2);

        gen.Power = 98;
        Play.Do("wait 1.1");
        // From 98 the generator stops at 100 and counts only the 2 it added.
        Assert.Equal(100, gen.Power);
        Assert.Equal(2, gen.TotalPowerGen);
        Assert.Equal(2, Persist.Instance.TotalPowerGen);
        Assert.Equal(100, Persist.Instance.MaxPowerLevel);
    }

    [Fact]
    public void APathThroughAGeneratorStillBeingBuiltIsNotUsed()
    {
        Play.Start(2);
        Persist.Instance.Minerals = 1000;
        Play.BuildBesideNode("StartBuildPower");
        // A BuildPower of 1000 keeps PowerGen1 under construction for the whole test.
        Play.Do("set PowerGen1 BuildPower 1000");
        Play.Do("press Mouse StartBuildLaser", "click 8.5 2", "wait 8");
        // Laser2 links to PowerGen1 first, yet finds no path and gets no power, while PowerGen1
        // itself holds some.
        Assert.Equal("PowerGen1", Play.Node("Laser2").Links[0].GetComponent<Link>().ToObj.name);
        Assert.Equal(0, Play.Node("Laser2").NumPathsFound);
        Assert.Equal(0, Play.Node("Laser2").Power);
        Assert.True(Play.Node("PowerGen1").Power > 0);
    }
}
