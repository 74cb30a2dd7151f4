/*
 * Drives the settings screen. On Start it sets the toggles, the version label and the admin-only
 * debug section from state held by the audio, layout, download and account managers, and it shows
 * the same platform objects on every system. The public On...AreaTouch handlers are meant for UI
 * controls. They write the user's choices back to those managers, open overlay views or open
 * external web pages.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsViewController : ViewController
{
    public GameObject[] osxObjects;
    public GameObject[] windowsObjects;
    public Toggle audioToggle;
    public Toggle killToggle;
    public Toggle debugToggle;
    public GameObject debugRootObject;
    public Text versionText;
    public InputField portNumberInputField;

    void Start()
    {
        // Only portrait mode touches the navigation bar: it marks Settings as active and clears
        // the browser item IDs by passing null.
        if (ViewManager.GetOrientation() == ViewManager.OrientationMode.Portrait)
        {
            LayoutManager.SetActiveNavigationBarItem(ViewManager.ViewType.Settings);
            LayoutManager.SetBrowserItemIDs(null);
        }

        if (audioToggle != null)
        {
            // The toggle reads "on" when audio is not muted, matching OnAudioAreaTouch, where true
            // unmutes.
            audioToggle.isOn = !AudioManager.IsMuted();
        }
        
        if (killToggle != null)
        {
            killToggle.isOn = LayoutManager.KillAppOnInfoClose;
        }

        if (debugToggle != null)
        {
            debugToggle.isOn = DownloadManager.DebugDisplay;
        }

        if (debugRootObject != null)
        {
            // The debug section is visible only when the current account is an admin.
            debugRootObject.SetActive(AccountsManager.IsAdmin());
        }

        if (versionText)
        {
            versionText.text = "v" + VersionManager.GetVersionString();
        }
        
        //Set these to active for both Windows and OSX
        for (int i = 0; i < osxObjects.Length; i++)
        {
            if (osxObjects[i] != null)
            {
                osxObjects[i].SetActive(true);
            }
        }
        // The OSX objects were all switched on above and the Windows ones are switched off here,
        // so every platform gets the OSX layout. Null entries are skipped, but both arrays must be
        // assigned or Length throws.
        for (int i = 0; i < windowsObjects.Length; i++)
        {
            if (windowsObjects[i] != null)
            {
                windowsObjects[i].SetActive(false);
            }
        }
    }

    public void OnAudioAreaTouch(bool on)
    {
        if (on)
        {
            AudioManager.Unmute();
        }
        else
        {
            AudioManager.Mute();
        }
    }
        
    public void OnKillAreaTouch(bool on)
    {
        LayoutManager.SetKillAppOnInfoClose(on);
    }

    public void OnDebugDisplayAreaTouch(bool on)
    {
        // The flag is set first so that the view refresh and the view and version requests that
        // follow run with the new debug setting.
        DownloadManager.DebugDisplay = on;
        ViewManager.Refresh(true);
        ViewManager.Request(true);
        VersionManager.Request();
    }
    
    public void OnDebugDisplayAreaTouch2(bool on)
    {
        // Startup is looked up at each call, and the call does nothing when no instance exists.
        Startup startup = FindObjectOfType<Startup>();
        if(startup != null) { startup.ToggleDebugDisplay(on); }
    }

    public void OnLaunchRendererAreaTouch()
    {
        LGRendererManager.ShowScreenSaver();
    }

    public void OnTermsOfServiceAreaTouch()
    {
        Application.OpenURL("http://vendor.example/tos/");
    }
    
    public void OnPrivacyPolicyAreaTouch()
    {
        Application.OpenURL("https://vendor.example/privacy-policy/");
    }

    public void OnMemoryManagementAreaTouch()
    {
        LayoutManager.ShowOverlayView(ViewManager.ViewType.MemoryManagement);
    }
    
    public void OnFeedbackAreaTouch()
    {
        Application.OpenURL("https://goo.gl/forms/FEEDBACK_FORM_ID/");
    }

    public void OnWebsiteAreaTouch()
    {
        Application.OpenURL("https://vendor.example/");
    }

    public void OnTwitterAreaTouch()
    {
        Application.OpenURL("https://twitter.com/vendor_handle/");
    }

    public void OnInstagramAreaTouch()
    {
        Application.OpenURL("https://www.instagram.com/vendor_handle/");
    }
    
    public void OnQuitAreaTouch()
    {
        LayoutManager.ShowOverlayView(ViewManager.ViewType.Exit);
    }

    public void OnSubmitAreaTouch()
    {
        Application.OpenURL("https://madewith.vendor.example/submit");
        // The sound plays after the page request is made.
        AudioManager.PlaySoundEffect(AudioManager.SoundEffectType.Feedback);
    }
}
