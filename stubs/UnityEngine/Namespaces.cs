// Stand-in for the Unity engine: UI, event system, scene management, web requests and the Game
// Center placeholder. Written from Unity's documented behaviour for the members that src/ calls.
using System;
using System.Net;
using System.Net.Http;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1;
    }
}

namespace UnityEngine.EventSystems
{
    // The host presses UI buttons by their handlers, so a world click is never on one.
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        public bool IsPointerOverGameObject()
        {
            return false;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // Loads at the end of the frame.
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.PendingScene = sceneBuildIndex;
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        internal static void SetActive(int buildIndex, string name)
        {
            active = new Scene { buildIndex = buildIndex, name = name };
        }

        internal static void RaiseLoaded()
        {
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            active = default(Scene);
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    // A real HTTP GET through HttpClient, which goes through the http_proxy setting when it is set.
    public class UnityWebRequest : IDisposable
    {
        private readonly string url;

        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        private UnityWebRequest(string uri)
        {
            url = uri;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        // The request is finished before this returns, so a run gives the same frames each time.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            var handler = new HttpClientHandler();
            if (!string.IsNullOrEmpty(proxy)) handler.Proxy = new WebProxy(proxy);
            using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
            {
                try
                {
                    HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
                    downloadHandler.text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    // As Unity does, a status of 400 or more is an HTTP error.
                    isHttpError = (int)response.StatusCode >= 400;
                    if (isHttpError) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is System.Threading.Tasks.TaskCanceledException)
                {
                    isNetworkError = true;
                    error = ex.Message;
                }
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose()
        {
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // An empty placeholder, so that its using compiles.
    public class GameCenterPlatform
    {
    }
}
