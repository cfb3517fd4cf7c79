// Building structures and their links with the Mouse, in the example's level scene.
using System.Linq;
using UnityEngine;
using Xunit;

public class BuildTests
{
    /// <summary>
    /// The other end of each of the node's links is taken, and the names are sorted, so the
    /// assertions don't depend on the order the links were made in.
    /// </summary>
    private static string[] LinkEnds(string name)
    {
        return Play.Node(name).Links.Select(l => l.GetComponent<Link>()).Select(l => l.FromObj.name == name ? l.ToObj.name : l.FromObj.name).OrderBy(n => n).ToArray();
    }

    [Fact]
    public void APlacedNodeLinksToTheNearestNodesAndCosts()
    {
        Play.Start(2);
        Play.Do("press Mouse StartBuildNode");
        Assert.Contains("Select position to build a Node", Play.Messages());
        // The first click builds Node0 at 3,0. Pressing the button again arms a second build, and
        // the mouse then hovers at 1.5,-2.6 without clicking.
        Play.Do("click 3 0", "press Mouse StartBuildNode", "mouse 1.5 -2.6");
        // Two preview lines have two points each while hovering, one to Node0 and one to PowerGen,
        // which are the same two ends that the real links get after the click.
        Assert.Equal(2, Play.Find<Mouse>("Mouse").LinkLines.Count(l => l.positionCount == 2));
        Assert.Equal(3.5f, Play.Find<Mouse>("Mouse").GetComponent<CircleCollider2D>().radius);

        Play.Do("click 1.5 -2.6");
        Assert.Equal(new[] { "Node0", "PowerGen" }, LinkEnds("Node1"));
        Assert.Equal(new[] { "Node0", "Node1" }, LinkEnds("PowerGen"));
        Assert.Equal(new Vector3(1.5f, -2.6f, -1), Play.Node("Node1").transform.position);
        Assert.NotNull(Play.Node("Node1").transform.Find("_Node1"));
        Assert.NotNull(GameObject.Find("Link2"));
        // After Node0 and Node1 the test expects 90 minerals; LeftShiftKeepsTheBuildArmed expects
        // the same total after two nodes.
        Assert.Equal(90, Persist.Instance.Minerals);
        Assert.Null(Play.Find<Mouse>("Mouse").BuildObject.sprite);
    }

    [Fact]
    public void LinksFollowTheRulesByTagAndMaxLinks()
    {
        Play.Start(2);
        Persist.Instance.Minerals = 1000;
        // The numbers in names count across all kinds of structure: Laser0 and Node1 here, then
        // PowerGen2, Mine3 and Node4 below.
        Play.Do("press Mouse StartBuildLaser", "click 0 3", "press Mouse StartBuildNode", "click 3 0");
        Play.Do("press Mouse StartBuildPower", "click 2.5 2.8");
        Assert.Equal(new[] { "Node1" }, LinkEnds("PowerGen2"));
        Play.Do("press Mouse StartBuildMine", "click -2 -2.5");
        Assert.Equal(new[] { "PowerGen" }, LinkEnds("Mine3"));
        // The Laser (MaxLinks 1) and now the PowerGen (MaxLinks 3) are full, so they are skipped.
        Play.Do("press Mouse StartBuildNode", "click -3 1.5");
        Assert.Empty(LinkEnds("Node4"));
        Assert.Equal(3, Play.Node("PowerGen").Links.Length);
    }

    [Fact]
    public void TooFewMineralsOrABlockedFootprintBuildNothingAndRightClickCancels()
    {
        Play.Start(2);
        // With 4 minerals the node is refused. The two clicks after that with 100 minerals land on
        // occupied spots, so no minerals are spent and the count stays at 100.
        Persist.Instance.Minerals = 4;
        Play.Do("press Mouse StartBuildNode", "click 3 0");
        Assert.Contains("Not enough minerals!", Play.Messages());
        Persist.Instance.Minerals = 100;
        Play.Do("click 1 1");
        Assert.Contains("There's something in the way!", Play.Messages());
        Play.Do("click 5.5 2");
        Assert.Contains("There's something in the way!", Play.Messages());
        Assert.Null(GameObject.Find("Node0"));
        Assert.Equal(100, Persist.Instance.Minerals);

        // A right click cancels the armed build, so the next click at a free spot builds nothing
        // and the first preview line is emptied.
        Play.Do("rclick", "click 3 0");
        Assert.Null(GameObject.Find("Node0"));
        Assert.Equal(0, Play.Find<Mouse>("Mouse").LinkLines[0].positionCount);
    }

    [Fact]
    public void LeftShiftKeepsTheBuildArmed()
    {
        Play.Start(2);
        Play.Do("press Mouse StartBuildNode", "hold LeftShift", "click 3 0");
        Assert.DoesNotContain("There's something in the way!", Play.Messages());
        // While shift is held, the build stays armed after Node0 is placed. After it is released,
        // the click at -3,0 builds Node1 and disarms, so the click at 0,3 builds no Node2.
        Play.Do("release LeftShift", "click -3 0", "click 0 3");
        Assert.NotNull(GameObject.Find("Node0"));
        Assert.NotNull(GameObject.Find("Node1"));
        Assert.Null(GameObject.Find("Node2"));
        Assert.Equal(90, Persist.Instance.Minerals);
    }
}
