// The small on-screen parts, in the example's level scene.
using UnityEngine;
using Xunit;

public class ScreenTests
{
    [Fact]
    public void TheFpsLabelAlertsAndLinkMidpointsShowAsTheCodeSays()
    {
        Play.Start(2);
        Play.Do("wait 1");
        // After one second the label reads FPS :50, and while slowed or paused it reads Pause.
        Assert.Equal(new[] { "FPS :50" }, Engine.Labels);
        Assert.Null(GameObject.Find("Todo"));
        Play.Do("press Mouse TimeSlow", "wait 1");
        Assert.Equal(new[] { "Pause" }, Engine.Labels);
        Play.Do("press Mouse TimePause", "wait 1");
        Assert.Equal(new[] { "Pause" }, Engine.Labels);
        Play.Do("press Mouse TimeNormal", "wait 1");
        Assert.Equal(new[] { "FPS :50" }, Engine.Labels);

        Play.Do("press Mouse StartBuildNode", "click 3 0.5");
        Assert.Contains("Select position to build a Node", Play.Messages());
        Assert.Equal("Select position to build a Node", GameObject.Find("Outline").GetComponent<TextMesh>().text);
        Play.Do("wait 0.2");
        Transform plasma = GameObject.Find("Link0").transform.GetChild(0);
        // The link's first child sits halfway from the origin to the node at 3,0.5, which gives
        // 1.5,0.25, drawn at z -2.
        Assert.Equal(new Vector3(1.5f, 0.25f, -2), plasma.position);
        Play.Do("wait 2.5");
        // The alert is gone 2.7 seconds after the click.
        Assert.DoesNotContain("Select position to build a Node", Play.Messages());
    }
}
