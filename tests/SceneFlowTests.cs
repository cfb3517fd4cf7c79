// The power-up screen, the title map and the scene flow, with saved progress.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Persist.LevelStates;

public class SceneFlowTests
{
    private static int Scene => SceneManager.GetActiveScene().buildIndex;

    [Fact]
    public void SpaceGoesToTheMapAndRingOneStartsLevelOne()
    {
        Play.Start(0);
        // Space on the title scene loads the map, build index 1.
        Play.Do("key Space", "wait 1");
        Assert.Equal(1, Scene);

        // Hovering Ring1 at -10,0 shows its title, spins it and plays a blip; moving away to 0,-6
        // clears the title.
        Play.Do("mouse -10 0", "wait 0.1");
        Assert.Equal("Level 1", Play.Find<Text>("LevelTitle").text);
        Assert.Equal("Spin", Play.Find<Animator>("Ring1").CurrentState);
        Assert.Contains("blip", Engine.Sounds);
        Play.Do("mouse 0 -6", "wait 0.1");
        Assert.Null(GameObject.Find("LevelTitle"));

        Play.Do("click -10 0", "wait 1");
        Assert.Equal(2, Scene);
    }

    [Fact]
    public void ADisabledRingOrOneUnderTheHelpPanelIgnoresTheCursor()
    {
        Play.Start(1);
        // A disabled ring is greyed at 0.3, and the click at -6,3 leaves the map in place.
        Assert.Equal(new Color(0.3f, 0.3f, 0.3f), Play.Find<SpriteRenderer>("Ring2").color);
        Play.Do("click -6 3", "wait 1");
        Assert.Equal(1, Scene);
        Assert.Null(GameObject.Find("LevelTitle"));

        // With the help panel open, a click on Ring1 is ignored; once it is hidden the same click
        // loads the level.
        Play.Do("mouse 0 -6", "press Cursor HelpButton", "click -10 0", "wait 1");
        Assert.Equal(1, Scene);
        Play.Do("press GEblackbackground HideHelpPanel", "mouse 0 -6", "click -10 0", "wait 1");
        Assert.Equal(2, Scene);
    }

    [Fact]
    public void KeyZeroResetsProgressToLevelOneOnlyWithTheFlag()
    {
        // The saved string starts with three completed levels and hideRD is shown.
        Play.Start(1, "LS\t222100\n");
        Assert.True(GameObject.Find("hideRD").activeSelf);
        Play.Do("key Alpha0", "wait 1");
        Assert.Equal("222100", Play.Saved("LS"));
        Play.Do("set Persist CheatingScumBag true", "key Alpha0", "wait 1");
        // With the flag, Alpha0 saves level one enabled and the rest disabled, then reloads the
        // map with Ring2 greyed and hideRD gone.
        Assert.Equal("100000", Play.Saved("LS"));
        Assert.Equal(1, Scene);
        Assert.Equal(new Color(0.3f, 0.3f, 0.3f), Play.Find<SpriteRenderer>("Ring2").color);
        Assert.Null(GameObject.Find("hideRD"));
    }

    [Fact]
    public void LeavingLevelSixRightAfterCompletingItShowsTheEndScreen()
    {
        // Level six is enabled in the saved progress, and it is completed before leaving.
        Play.Start(7, "LS\t222221\n");
        Persist.Instance.levelJustCompleted = true;
        Persist.Instance.CompleteLevel();
        Play.Do("key Escape", "press LevelSummary RTM", "wait 1");
        // RTM after completing level six goes to build index 8 instead of the map.
        Assert.Equal(8, Scene);
        Play.Do("key Space", "wait 1");
        Assert.Equal(1, Scene);
        Assert.True(GameObject.Find("endButton").activeSelf);
        Play.Do("press Cursor EndButton", "wait 1");
        Assert.Equal(8, Scene);
        Play.Do("key Escape", "wait 1");
        Assert.Equal(0, Scene);
        Play.Do("key Escape");
        // Escape on the title scene asks the engine to quit.
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void ProgressLastsToTheNextRun()
    {
        Play.Start(2);
        Persist.Instance.CompleteLevel();
        // NewRun keeps the saved-progress file, so the map reads the completion back from it.
        Play.NewRun();
        Engine.LoadScene(1);
        Engine.Frame();
        Assert.Equal(Completed, Play.Find<LevelCircle>("Ring1").RingState);
        Assert.Equal(Enabled, Play.Find<LevelCircle>("Ring2").RingState);
    }
}
