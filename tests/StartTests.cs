// Starting the game: saved progress, completing a level, and every scene of the example.
using System.Linq;
using UnityEngine;
using Xunit;
using static Persist.LevelStates;

public class StartTests
{
    [Fact]
    public void StartingLoadsSavedProgressAndTheCheatFlag()
    {
        Play.Start(0);
        // With no saved file, only level one is enabled.
        Assert.Equal(new[] { Enabled, Disabled, Disabled, Disabled, Disabled, Disabled }, Persist.LevelState);
        Assert.False(Persist.Instance.CheatingScumBag);

        Play.Start(0, "LS\t212000\nCSB\t1\n");
        // Each digit of the saved string is one level: 2 for Completed, 1 for Enabled and 0 for
        // Disabled.
        Assert.Equal(new[] { Completed, Enabled, Completed, Disabled, Disabled, Disabled }, Persist.LevelState);
        Assert.True(Persist.Instance.CheatingScumBag);
    }

    [Fact]
    public void CompletingALevelSavesItAndUnlocksTheNextWithoutDemotingIt()
    {
        Play.Start(2);
        Persist.Instance.CompleteLevel();
        Assert.Equal(Completed, Persist.LevelState[0]);
        Assert.Equal(Enabled, Persist.LevelState[1]);
        Assert.Equal("210000", Play.Saved("LS"));

        // Completing level one leaves level two at 2 rather than lowering it to 1.
        Play.Start(2, "LS\t120000\n");
        Persist.Instance.CompleteLevel();
        Assert.Equal("220000", Play.Saved("LS"));
    }

    [Fact]
    public void EveryBuildIndexLoadsAndRuns()
    {
        for (int index = 0; index <= 8; index++)
        {
            Play.Start(index);
            // Each of build indexes 0 to 8 runs for one second without logging an error.
            Engine.Run(1);
            Assert.Equal(index, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            Assert.Empty(Engine.Errors);
        }
    }
}
