// Time, camera, sound and the debug keys, in the example's scenes.
using System.Linq;
using UnityEngine;
using Xunit;

public class ControlTests
{
    [Fact]
    public void TheWheelZoomsThePanMovesAndTheTimeButtonsSetTheScale()
    {
        // Start gives a fresh saved-progress file, loads build index 2 and runs one frame, so the
        // size checked next comes from a single scroll.
        Play.Start(2);
        Play.Do("scroll -1");
        Assert.Equal(12, Camera.main.orthographicSize);
        // Ten notches out stop at 40, so the size is capped there; two notches back in from 40
        // land on 8.
        Play.Do("scroll -10");
        Assert.Equal(40, Camera.main.orthographicSize);
        Play.Do("scroll 2");
        Assert.Equal(8, Camera.main.orthographicSize);

        // Pausing sets the scale to 0, and the mouse and pan commands below still act with time
        // stopped.
        Play.Do("press Mouse TimePause");
        Assert.Equal(0, Time.timeScale);
        Play.Do("mouse 3 2");
        Assert.Equal(3, GameObject.Find("Mouse").transform.position.x, 3);
        Play.Do("pan 960 0");
        Assert.Equal(1, Camera.main.transform.position.x, 3);
        Play.Do("press Mouse TimeSlow");
        Assert.Equal(0.5f, Time.timeScale);
        Play.Do("press Mouse TimeFast");
        Assert.Equal(2, Time.timeScale);
        Play.Do("press Mouse TimeNormal");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void SoundsAreCappedPerClipAndInTotalUntilTheyEndAndMuteSilencesThem()
    {
        Play.Start(2);
        Engine.Sounds.Clear();
        // Each clip is 44100 samples at 44100 Hz, so it lasts one second, which the 1.1-second
        // wait below outlasts.
        AudioClip a = AudioClip.Create("a", 44100, 1, 44100, false), b = AudioClip.Create("b", 44100, 1, 44100, false), c = AudioClip.Create("c", 44100, 1, 44100, false);
        for (int i = 0; i < 10; i++) Persist.Instance.PlayWav(a);
        // Ten plays of the same clip leave eight, so one clip is held to eight at once.
        Assert.Equal(8, Engine.Sounds.Count(s => s == "a"));
        for (int i = 0; i < 8; i++) Persist.Instance.PlayWav(b);
        Persist.Instance.PlayWav(c);
        // Eight of a and eight of b make 16, and the play of c is not added, so 16 is the limit
        // over all clips.
        Assert.Equal(16, Engine.Sounds.Count);
        Play.Do("press Mouse TimePause", "wait 1.1");
        Persist.Instance.PlayWav(c);
        // The earlier sounds have ended during the wait although time is paused, so c is taken
        // this time.
        Assert.Equal("c", Engine.Sounds.Last());

        Play.Do("key S");
        Assert.Contains("Sound is now muted.", Play.Messages());
        // Cleared first, so an empty list shows that the play while muted added nothing.
        Engine.Sounds.Clear();
        Persist.Instance.PlayWav(a);
        Assert.Empty(Engine.Sounds);
        Play.Do("key S");
        Assert.Contains("Sound is now on.", Play.Messages());
    }

    [Fact]
    public void DebugKeysWorkOnlyWithTheFlag()
    {
        Play.Start(2);
        // Without the flag these keys change nothing: minerals stay at the level's 100, no summary
        // opens and no Scout is out.
        Play.Do("key M", "key Alpha2", "key C", "wait 0.5");
        Assert.Equal(100, Persist.Instance.Minerals);
        Assert.Null(GameObject.Find("LevelSummary"));
        Assert.Equal(0, Play.Pooled("Enemy Scout").Length);

        Play.Do("set Persist CheatingScumBag true", "key M", "key Alpha2");
        // With the flag, M adds 500 to the 100, and Alpha2 brings out one Scout from its pool.
        Assert.Equal(600, Persist.Instance.Minerals);
        Assert.Equal(1, Play.Pooled("Enemy Scout").Length);
        Play.Do("key C");
        Assert.True(Persist.Instance.levelJustCompleted);
        Assert.NotNull(GameObject.Find("LevelSummary"));
        Assert.Equal("210000", Play.Saved("LS"));
    }
}
