using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class HandleUpdate : MonoBehaviour
{
    /// <summary>
    /// Compared to the server reply as an exact string, so any whitespace or newline in the reply
    /// also counts as a different version.
    /// </summary>
    const string curVer = "v1.06";
    public Text updateText;

    // Start is called before the first frame update
    void Start()
    {

        // The flag lives on Persist, so the check runs only once per session even when this scene
        // reloads.
        if (!Persist.Instance.CheckedForUpdate)
        {
            // Set before the request starts, so a failed request is not retried.
            Persist.Instance.CheckedForUpdate = true;

            StartCoroutine(GetRequest("http://www.updates.example/em/emversion.php?v=" + Application.version));
        }
    }
    IEnumerator GetRequest(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            // A network error or an HTTP error reply is logged; only a good reply is a version.
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log(uri + ":Error: " + webRequest.error);
            }
            else
            {
                Debug.Log(uri + ":Received: " + webRequest.downloadHandler.text);
                // Without a Text to write to, the reply is only logged.
                if (updateText != null)
                {
                    if (curVer != webRequest.downloadHandler.text)
                    {
                        updateText.text = "An update to " + webRequest.downloadHandler.text + " is available!";
                        Debug.Log(updateText.text);
                    }
                }
            }
        }
    }
}
