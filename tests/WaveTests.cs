// Attack waves, warp-in and enemy flight, in the example's level scene.
using System.Linq;
using UnityEngine;
using Xunit;
using Nav = NavigationControl.NagivationAction;
using State = LevelControl.WaveStates;

public class WaveTests
{
    /// <summary>
    /// Each test starts scene 2 afresh and works on the LevelControl found there.
    /// </summary>
    private static LevelControl Level()
    {
        Play.Start(2);
        return Play.Find<LevelControl>("LevelControl");
    }


    [Fact]
    public void AWaveTriggeredByTimeWarpsInItsShipsWhichCloseOnANode()
    {
        LevelControl level = Level();
        // The time trigger is lowered to 2 seconds so that the 3.1 second wait passes it.
        level.Waves[0].TriggerSeconds = 2;
        Play.Do("wait 3.1");
        Assert.Equal(State.Spawning, level.Waves[0].waveState);
        Assert.Contains("ALERT: Enemy warp fields detected!", Play.Messages());
        Play.Do("wait 1");
        GameObject[] scouts = Play.Pooled("Enemy Scout");
        Assert.Equal(3, scouts.Length);
        // A second after the alert, the third scout is still hidden and not navigating while the
        // pooled WarpIn effect plays.
        Assert.False(scouts[2].GetComponentInChildren<SpriteRenderer>().enabled);
        Assert.False(scouts[2].GetComponent<NavigationControl>().enabled);
        Assert.NotEmpty(Play.Pooled("WarpIn"));

        // This is the distance from the origin to the nearest scout; 4 seconds later every scout
        // is visible and navigating, and the nearest one must be closer to the origin.
        float before = scouts.Min(s => Vector3.Distance(s.transform.position, Vector3.zero));
        Play.Do("wait 4");
        Assert.True(scouts.All(s => s.GetComponentInChildren<SpriteRenderer>().enabled && s.GetComponent<NavigationControl>().enabled));
        Assert.True(scouts.Min(s => Vector3.Distance(s.transform.position, Vector3.zero)) < before);
    }

    [Fact]
    public void AWaveNeedsItsMineralsTimeAndTriggerWaveTogetherAndRepeatsWithMovedTriggers()
    {
        LevelControl level = Level();
        level.Waves[0].TriggerSeconds = 2;
        level.Waves[0].TriggerMinerals = 50;
        level.Waves[1].TriggerMinerals = 0;
        // With the minerals trigger of 50 not yet met, wave 0 waits even though its time has
        // passed, and wave 1 waits despite its zero minerals trigger.
        Play.Do("wait 4");
        Assert.Equal(State.NotStarted, level.Waves[0].waveState);
        Assert.Equal(State.NotStarted, level.Waves[1].waveState);

        Persist.Instance.TotalMinerals = 60;
        // Once 60 minerals meet the trigger of 50, wave 0 runs and re-arms with its minerals
        // trigger moved by this step, 50 + 25 = 85, and its seconds trigger moved to 51.
        level.Waves[0].rTriggerMinerals = 25;
        Play.Do("wait 4");
        Assert.Equal(State.NotStarted, level.Waves[0].waveState);
        Assert.Equal(0, level.Waves[0].RepeatCount);
        Assert.Equal(85, level.Waves[0].TriggerMinerals);
        Assert.Equal(51, level.Waves[0].TriggerSeconds);
        Assert.Equal(State.NotStarted, level.Waves[1].waveState);

        level.Waves[0].TriggerSeconds = 0;
        Persist.Instance.TotalMinerals = 90;
        // Zero seconds and 90 minerals, at least 85, let wave 0 run again; wave 1 then follows,
        // and 2 bombers and 6 scouts have been pooled in all.
        Play.Do("wait 5");
        Assert.Equal(State.Complete, level.Waves[0].waveState);
        Play.Do("wait 5");
        Assert.Equal(State.Complete, level.Waves[1].waveState);
        Assert.Equal(2, Play.Pooled("Enemy Bomber").Length);
        Assert.Equal(6, Play.Pooled("Enemy Scout").Length);
    }

    [Fact]
    public void TheActionListWrapsAround()
    {
        Level();
        // The defender spawns at (3, 3, -1) and is given a two-step action list.
        NavigationControl ship = Persist.Instance.objectPooler.SpawnFromPool("Defender", new Vector3(3, 3, -1), Quaternion.identity).GetComponent<NavigationControl>();
        ship.NavActions = new[] { Nav.FaceTargetTransform, Nav.FindNewVector3 };
        Engine.Frame();
        // Each frame advances the index by one, so after the last action it returns to 0, and
        // FindNewVector3 has set TargetDest to (0, 0, -1).
        Assert.Equal(1, ship.NavActionIndex);
        Engine.Frame();
        Assert.Equal(0, ship.NavActionIndex);
        Assert.Equal(new Vector3(0, 0, -1), ship.TargetDest);
    }
}
