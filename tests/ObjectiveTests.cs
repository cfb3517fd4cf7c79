// Objectives, level completion, the summary screen and failing, in the example's level scene.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Persist.LevelStates;

public class ObjectiveTests
{
    // Loads a level with these targets, set before its first frame as the inspector would.
    private static void Level(int minerals, int kills, int seconds)
    {
        Play.Fresh();
        Engine.LoadScene(2);
        LevelControl level = Play.Find<LevelControl>("LevelControl");
        level.MineralsRequired = minerals;
        level.ShipKillsRequired = kills;
        level.SurviveSeconds = seconds;
        Engine.Frame();
    }

    private static string Top => Play.Find<Text>("TopMsg").text;

    [Fact]
    public void ALevelPlayedToCompletionUnlocksTheNextFromTheSummary()
    {
        Level(10, 0, 3);
        Play.Do("wait 1.5");
        // Two objectives are listed although three targets are given; the kill target of 0 is not
        // among them.
        Assert.Equal("0/2 OBJECTIVES COMPLETE", Top);
        // Twelve minerals meet the target of 10 within the next second.
        Persist.Instance.TotalMinerals = 12;
        Play.Do("wait 1");
        Assert.Contains("Minerals objective met!", Play.Messages());
        Assert.Equal("1/2 OBJECTIVES COMPLETE", Top);
        Play.Do("wait 1");
        Assert.Contains("Time survival objective met!", Play.Messages());
        // The survival target of 3 seconds is met next, which completes the level.
        Assert.Equal("ALL OBJECTIVES COMPLETE - PRESS ESC WHEN READY TO LEAVE", Top);
        // The progress is saved as soon as the level completes, before Escape is pressed.
        Assert.Equal("210000", Play.Saved("LS"));

        Play.Do("key Escape");
        // Escape pauses the game and opens the summary, whose RTM button reads COMPLETE LEVEL.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("COMPLETE LEVEL", Play.Find<Text>("RTMLabel").text);
        // The stats show the three seconds played as 00:03.
        Assert.StartsWith("SHIP KILLS\n0\n0\n0\n\nSHIP LOSES\n0\n0\n\nSTATS\n00:03\n0\n", Play.Find<Text>("Col1").text);
        // The totals carry the 12 minerals.
        Assert.StartsWith("NODE LOSES\n0\n0\n0\n0\n0\n0\n0\n\nTOTALS\n12\n", Play.Find<Text>("Col2").text);
        Play.Do("press LevelSummary RTM", "wait 1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        // RTM loads build index 1, where Ring2 is now enabled.
        Assert.Equal(Enabled, Play.Find<LevelCircle>("Ring2").RingState);
    }

    [Fact]
    public void AnObjectiveCountsOnceAndZeroTargetsCountAsMet()
    {
        Level(10, 0, 100);
        Persist.Instance.TotalMinerals = 12;
        Play.Do("wait 6");
        // Six seconds after the minerals target is met the count is still 1/2, so the met
        // objective is counted once, and the 100-second survival target keeps the level open.
        Assert.Equal("1/2 OBJECTIVES COMPLETE", Top);
        Assert.False(Persist.Instance.levelJustCompleted);

        // With every target at 0, all objectives are met within the first second.
        Level(0, 0, 0);
        Play.Do("wait 1.1");
        Assert.Equal("ALL OBJECTIVES COMPLETE - PRESS ESC WHEN READY TO LEAVE", Top);
        Assert.True(Persist.Instance.levelJustCompleted);
    }

    [Fact]
    public void ALevelWithNoNodesLeftFailsWithoutResume()
    {
        Level(100, 3, 180);
        // Clicking at 0,0 selects the PowerGen, and destroying it leaves no nodes.
        Play.Do("click 0 0", "press Mouse DestroyButton", "wait 0.1");
        Assert.Equal("Level Failed!", Play.Find<Text>("TopTitle").text);
        Assert.Null(GameObject.Find("ResumeButton"));
        Assert.Equal(0, Time.timeScale);
        Play.Do("key Escape");
        Assert.NotNull(GameObject.Find("LevelSummary"));
        Play.Do("press LevelSummary RestartLevel", "wait 1");
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        // Restarting reloads build index 2 and sets the time scale back to 1.
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void EscapeOpensTheSummaryAndResumeRestoresASlowedTimeScale()
    {
        Level(100, 3, 180);
        // The summary pauses the game from a slowed scale of 0.5.
        Play.Do("press Mouse TimeSlow", "key Escape");
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(GameObject.Find("LevelSummary"));
        Play.Do("press LevelSummary Resume");
        // Resume returns to the 0.5 that was in force before, not to 1.
        Assert.Equal(0.5f, Time.timeScale);
        Play.Do("key Escape");
        Assert.NotNull(GameObject.Find("LevelSummary"));
        Play.Do("key Escape");
        // A second Escape closes the summary and keeps the scale at 0.5.
        Assert.Null(GameObject.Find("LevelSummary"));
        Assert.Equal(0.5f, Time.timeScale);
    }
}
