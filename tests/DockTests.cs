// Fighter docks and repair docks, in the example's level scene.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DockTests
{
    private static PowerControl BuildDock(string button, string name)
    {
        // A balance of 1000 minerals keeps the cost from blocking the dock.
        Play.Start(2);
        Persist.Instance.Minerals = 1000;
        Play.BuildBesideNode(button);
        Play.Do("wait 25");
        PowerControl dock = Play.Node(name);
        // After 25 seconds the dock must be finished.
        Assert.False(dock.IsBeingBuilt);
        return dock;
    }


    [Fact]
    public void ARepairDockDroneRepairsADamagedNodeToFull()
    {
        BuildDock("StartBuildRepairHanger", "Repair Dock1");
        // Two Repair Drones are out as soon as the dock is finished.
        Assert.Equal(2, Play.Pooled("Repair Drone").Length);
        HealthControl gen = Play.Find<HealthControl>("PowerGen");
        gen.CurHealth = 5;
        for (int i = 0; i < 1000 && gen.CurHealth == 5; i++) Engine.Frame();
        // The first change in health is from 5 to 7, a step of 2, with a Repair object out of its
        // pool.
        Assert.Equal(7, gen.CurHealth);
        Assert.NotEmpty(Play.Pooled("Repair"));
        Play.Do("wait 5");
        // Five more seconds bring the node up to its full 20, and the bar shows full a tenth of a
        // second later.
        Assert.Equal(20, gen.CurHealth);
        Play.Do("wait 0.1");
        Assert.Equal(1, gen.GetComponentInChildren<Image>().fillAmount);

        // A node built after the dock is repaired too.
        Play.Do("press Mouse StartBuildNode", "click 3 -3", "wait 5");
        HealthControl node = Play.Find<HealthControl>("Node2");
        node.CurHealth = 5;
        Play.Do("wait 10");
        Assert.Equal(20, node.CurHealth);
    }

    [Fact]
    public void AFighterDockLaunchesAtAnEnemyInRangeOnlyWithPower()
    {
        PowerControl dock = BuildDock("StartBuildHanger", "Fighter Dock1");
        Play.Do("click 6 0.5");
        // The panel's first line shows the dock at its full 30 power.
        Assert.Equal("30/30\n3/3\n2", Play.Find<Text>("Values").text);
        Assert.Empty(Play.Pooled("HomeShip"));

        Persist.Instance.objectPooler.SpawnFromPool("Enemy Scout", new Vector3(9, 3, -1), Quaternion.identity);
        for (int i = 0; i < 200 && Play.Pooled("HomeShip").Length == 0; i++) Engine.Frame();
        Assert.Single(Play.Pooled("HomeShip"));
        // One launch takes power from 30 to 25, so each launch costs 5.
        Assert.Equal(25, dock.Power);

        // With no load rate and only 4 power, below the 5 a launch costs, no further ship leaves
        // in five seconds.
        Play.Do("set \"Fighter Dock1\" LoadRate 0", "set \"Fighter Dock1\" Power 4", "wait 5");
        Assert.Single(Play.Pooled("HomeShip"));
        Assert.Equal(4, dock.Power);

        // Once every bay is empty, no power is spent on launches.
        Play.Do("set \"Enemy Scout_0\" CurHealth 1000", "set \"Enemy Scout_0\" ShotDamage 0", "set \"Fighter Dock1\" Power 30", "wait 8");
        Assert.Equal(3, Play.Pooled("HomeShip").Length);
        // Three ships out cost 10 of the 30, since the first was already out, leaving 20; the load
        // rate is still 0, so 20 holding for four more seconds shows nothing more is spent.
        Assert.Equal(20, dock.Power);
        Play.Do("wait 4");
        Assert.Equal(20, dock.Power);
    }
}
