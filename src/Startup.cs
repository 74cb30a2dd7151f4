/*
 * Bootstraps the app: it keeps itself alive across scenes, makes sure only one process runs, and
 * routes browser-item ids from deep links or later launches to LGRendererManager. OnEnable
 * subscribes to deep links, which store the id for Start and also forward it at once. Start either
 * sends that id to the running instance over IPC and quits, or begins IPC listening and loads the
 * main scene, passing the id once the renderer manager appears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ImaginationOverflow.UniversalDeepLinking;

public class Startup : MonoBehaviour
{
    const string urlProtocol = "lgf" ;
    public GameObject debugCanvas ;

    public string MainSceneName;
	public Text debugText ;
    private string browseritemToOpenAtStartup ;

    void OnEnable()
    {
        handle = FocusUtility.GetCurrentHandle();
        DeepLinkManager.Instance.LinkActivated += LinkActivated;


        if (debugText && debugText.gameObject.activeInHierarchy)
        {
            Application.logMessageReceived += HandleLog;
        }
    }

    /// <summary>
    /// Removing before adding keeps HandleLog subscribed at most once, however often the display is
    /// switched on.
    /// </summary>
    public void ToggleDebugDisplay(bool on)
    {
        if(debugCanvas != null)
        {
            debugCanvas.SetActive(on) ;

            if(on)
            {
                Application.logMessageReceived -= HandleLog;
                Application.logMessageReceived += HandleLog;
            }
            else
            {
                Application.logMessageReceived -= HandleLog ;
            }
        }
    }

    void OnDisable()
    {
        Debug.Log("unsubscribe");
        DeepLinkManager.Instance.LinkActivated -= LinkActivated;
        if (debugText)
        {
            Application.logMessageReceived -= HandleLog;
        }
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        // Each log entry adds its message and its stack trace, each followed by a newline.
        debugText.text += logString + "\n" + stackTrace + "\n";
    }

	// Use this for initialization
	void Start()
    {
        DontDestroyOnLoad(this.gameObject);
        // A second instance hands its startup item to the running one and quits.
        if (IPC.IsInstanceAlreadyRunning())
        {
            if (!string.IsNullOrEmpty(browseritemToOpenAtStartup))
            {
                IPC.SendMessage("open", "browseritem", browseritemToOpenAtStartup);
            }
            Application.Quit();
            return;
        }
        // Only the first instance reaches this point, so it alone listens, and OnApplicationQuit
        // undoes both steps.
        IPC.ListenForMessages(OnIPCMessage);
        StartCoroutine(LoadScene(browseritemToOpenAtStartup));
	}

    void OnApplicationQuit()
    {
        IPC.StopListening();
        IPC.StopSingleInstance();
    }

	private static void OnIPCMessage(string action, string type, string id)
    {
        Debug.Log ("OPENING SCENE " + id);
        // Accepts only the shape Start sends from a second instance: action open, type browseritem
        // and a non-empty id.
        if (action == "open" && type == "browseritem" && !string.IsNullOrEmpty(id))
        {
            LGRendererManager.PassDeeplink(id);
        }
        else
        {
            Debug.LogWarningFormat("unhandled ipc message {0} {1} {2}", action, type, id);
        }
    }

    void LinkActivated(LinkActivation linkActivation)
    {
        var prefix = $"{urlProtocol}://lib/browseritem" ;
        if (linkActivation.Uri.StartsWith(prefix))
        {
            var browserItemId = linkActivation.Uri.Substring(prefix.Length);
            Debug.Log("saving browseritem id for later " + browserItemId);
            browseritemToOpenAtStartup = browserItemId ;

            //if app already running , successive uri's like this will be passed to an existing process instead of opening a new one with args
            LGRendererManager.PassDeeplink(browserItemId);
        }
        else
        {
            Debug.LogWarning("unrecognized deep link: " + linkActivation.Uri);
        }
    }


    IEnumerator LoadScene(string browseritemID)
	{
        SceneManager.LoadScene(this.MainSceneName);
        Debug.Log("load main scene");
        int tries = 10;
        // Waits at most 10 frames for the LGRendererManager singleton; the id is passed on whether
        // or not it appeared.
        while (Singleton<LGRendererManager>.instance == null && tries>0)
        {
            Debug.Log("wait for scene loading:"+tries);
            yield return null;
            tries--;
        }
        if (!string.IsNullOrEmpty(browseritemID))
        {
            LGRendererManager.PassDeeplink(browseritemID);
        }
    }

    //windows HWND for the holder instance
    public static int handle = -1;
}
