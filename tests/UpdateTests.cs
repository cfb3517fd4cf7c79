// The update check on the title map, against the replacement update server through http_proxy.
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class UpdateTests : IDisposable
{
    /// <summary>
    /// Holds the listener started by Serve so Dispose can stop it; it stays null in a test that
    /// never calls Serve.
    /// </summary>
    private TcpListener server;

    private void Serve(string version)
    {
        server = UpdateServer.Start(0, version);
        // Port 0 lets the system pick a free port, so the real port is read back from
        // LocalEndpoint and the proxy is pointed at it, sending the update request to this local
        // server.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
    }

    public void Dispose()
    {
        // The proxy variable is cleared so later tests don't route traffic through a port that is
        // about to close.
        Environment.SetEnvironmentVariable("http_proxy", null);
        server?.Stop();
    }

    // The title map's update text, after the server at that version was asked once.
    private string TitleMapText(string version)
    {
        Serve(version);
        // Requests is read through the type and compared as a change from this value, so counts
        // left by earlier tests don't matter.
        int before = UpdateServer.Requests;
        Play.Start(0);
        Play.Do("key Space", "wait 1");
        // Space on the first scene must lead to build index 1, the title map, before the update
        // text is read.
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(before + 1, UpdateServer.Requests);
        return Play.Find<Text>("UpdateText").text;
    }

    [Fact]
    public void ANewerVersionIsShownAndAskedForOnceASession()
    {
        Assert.Equal("An update to v1.07 is available!", TitleMapText("v1.07"));
        int asked = UpdateServer.Requests;

        // Leaving with Escape and coming back with Space shows the map again: the text is empty
        // and the request count is unchanged, so the check isn't repeated.
        Play.Do("key Escape", "wait 1", "key Space", "wait 1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("", Play.Find<Text>("UpdateText").text);
        Assert.Equal(asked, UpdateServer.Requests);
    }

    [Fact]
    public void TheSameVersionLeavesTheTextAsItWas()
    {
        // A server answering v1.06 leaves the text empty, as it was before the check.
        Assert.Equal("", TitleMapText("v1.06"));
    }
}
