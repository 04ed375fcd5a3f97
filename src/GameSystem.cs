using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ImaginationOverflow.UniversalDeepLinking;

/// <summary>
/// Single persistent instance that other components reach through GameSystem.instance across scene
/// loads.
/// </summary>
public class GameSystem : MonoBehaviour
{
    public EvsaVan.AnalyticsSystem analytics;
    public EvsaVan.APISystem apiSystem;
    public EvsaVan.User user;
    public EvsaVan.Device device;
    public EvsaVan.App app;

    public List<Bundle> bundles;
    public Bundle activeBundle;
    public EvsaVan.NetSystem netSystem;
    public MessageQueue messageQueue;
    public EvsaVan.Properties properties;
    public string requestedCode;
    public string loadingMessage;

    public static GameSystem instance = null;

    private void Awake()
    {
        // A later copy destroys itself, so the first instance stays in charge after scene loads.
        if (instance != this && instance != null)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
            // DontDestroyOnLoad only keeps root objects, so the object is detached from its parent
            // first.
            transform.parent = null;
            DontDestroyOnLoad(this);       
        }


        // A deep link at launch only stores the requested code, and InitBundles acts on it after
        // the bundle list is fetched; a later one loads its bundle at once.
        DeepLinkManager.Instance.LinkActivated += LoadDeeplink;
    }

    public void Start()
    {
        // Properties must load first, because the app, the API endpoint, the frame rate and the
        // user setup all read from it.
        InitProperties();
        InitApplication();
        InitDevice();

        netSystem = GetComponent<EvsaVan.NetSystem>();
        apiSystem = new EvsaVan.APISystem(properties.apiEndpoint);
        Log("[API System Loaded]");

        analytics = new EvsaVan.AnalyticsSystem(this);
        Log("[Analytics System Loaded]");

        InitUser();
        // Runs last because it needs apiSystem to fetch the bundle list.
        InitBundles();
    }

    private void LoadDeeplink( LinkActivation linkActivation )
    {
        Debug.Log("Deeplink");

        try
        {
            // The code is lowercased so later matching ignores case; any exception, such as a
            // missing code, leaves requestedCode as it was.
            requestedCode = linkActivation.QueryString["code"].ToLower();
            if (bundles.Count > 0)
            {
                LoadBundle(requestedCode);
            }
        }

        catch (System.Exception)
        {
            Debug.Log("no deeplink code");
        }
    }

    private void InitProperties()
    {
        // The assignment doubles as the check, since a Unity object converts to false when null.
        if (properties = Resources.Load<EvsaVan.Properties>("Properties"))
        {
            Log("Loaded Properties");
        }
        else
        {
            Debug.LogError("No Properties File");
        }

        // frame rate
        Application.targetFrameRate = properties.frameRate;
    }

    // log to the console and other potential sources of debugging
    public void Log(string message)
    {
        Debug.Log("<color=orange>[EVSAVAN]</color> " + message);
    }

    private void InitApplication()
    {
        app = new EvsaVan.App(properties.appName, properties.appGUID);
    }

    private void InitDevice()
    {
        // load current device
        device = new EvsaVan.Device();
        device.LoadDevice();

    }

    /// <summary>
    /// With tracking off, a user is always assigned from the default or the device; with tracking
    /// on and no default user, user stays null.
    /// </summary>
    private void InitUser()
    {
        if(!properties.userTracking) // tracking not required by permission
        {
            if (properties.defaultUser != null ) // there is a default user in place
            {
                user = LoadDefaultUser(); // load up the developers selected user
            }
            else  // track by the device as an anonymous user
            {
                user = CreateUserFromDevice();
            }
        }

        if(properties.userTracking)
        {    
            if ( properties.defaultUser != null ) // there is a default user in place
            {
                user = LoadDefaultUser(); // load up the developers selected user
            }
            else  // user tracking is required, no default user
            {
                Log("Require Authentication");
                user = null;
            }
            
        }
        
    }
    public void InitBundles()
    {
        bundles = apiSystem.GetBundles();

        // if requested deeplink
        if (requestedCode != string.Empty)
        {
            LoadBundle(requestedCode);
        }
            
        else
        {
            // Needs an active object named [Loading] with a LoadingOverlay; HideOverlay waits 2
            // seconds before fading.
            LoadingOverlay overlay = GameObject.Find("[Loading]").GetComponent<LoadingOverlay>();
            overlay.HideOverlay();
        }
    }

    // loads the bundle matching the code
    public void LoadBundle(string code)
    {
        var loadingOverlay = GameObject.Find("[Loading]").GetComponent<LoadingOverlay>();
        loadingOverlay.isShown = true;
        loadingOverlay.message = "Loading Exhibit " + code.ToUpper();

        if (activeBundle == null || activeBundle.guid != code) // changing the active bundle to a different one
        {
            // Unloading with true also destroys objects loaded from the previous package, so
            // nothing from the old bundle outlives the switch.
            AssetBundle.UnloadAllAssetBundles(true);
            activeBundle = null;

            foreach (Bundle bundle in bundles)
            {
                // Codes are compared in lowercase, so "ABC" and "abc" select the same bundle.
                if (bundle.code.ToLower() == code.ToLower())
                {
                    activeBundle = bundle;
                    // Experiences are fetched before the file loads, so the list already exists
                    // when the next scene reads it.
                    activeBundle.experiences = apiSystem.GetExperiences(code);
                    Log("Assigning Local Bundle");
                    // For code "abc" this gives streamingAssetsPath + "/Bundles/abc.and".
                    string bundleFile = Application.streamingAssetsPath + "/Bundles/" + code + ".and";

                    StartCoroutine(LoadBundleFile(bundleFile, code));
                }

            }

            // no bundle has this code: say so and hide the overlay
            if (activeBundle == null)
            {
                StartCoroutine(DelayHide(code));
            }
        }
    }

    IEnumerator LoadBundleFile(string bundleFile, string code)
    {
        // The 0.4 s wait outlasts the overlay's fade-in, which takes 0.25 s at 4 alpha per second.
        yield return new WaitForSeconds(0.4f);
        activeBundle.BundleResource = AssetBundle.LoadFromFile(bundleFile);

        // LoadFromFile returns null when the file is missing or unreadable; the overlay then
        // reports the code and hides.
        if (activeBundle.BundleResource == null)
        {
            Log("Need to Download Resource");
            StartCoroutine(DelayHide( code ));
            yield break;
        }
        else
            SceneLoad("Camera");



    }

    public void InitExperience(string guid)
    {

    }

    #region User

    public EvsaVan.User LoadDefaultUser()
    {
        return properties.defaultUser.user;
    }

    public EvsaVan.User LoadCachedUser()
    {
        return null;
    }

    public EvsaVan.User CreateUserFromDevice()
    {
        // an anonymous user known by this device's guid
        var deviceUser = new EvsaVan.User();
        deviceUser.guid = device.guid;
        return deviceUser;
    }

    public bool AuthenticateUser(EvsaVan.User _user)
    {
        return false;
    }

    #endregion

    #region Scene

    public void SceneLoad( string scene )
    {
        StartCoroutine(DelaySceneLoad( scene ) );
    }

    IEnumerator DelaySceneLoad(string scene)
    {
        // delay the clip enough to reach fade out
        yield return new WaitForSeconds(1.3f);
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        
    }

    /// <summary>
    /// Shows the failure message after 1 s, then hides the overlay 1 s later, 2 s in all.
    /// </summary>
    IEnumerator DelayHide( string code )
    {
        LoadingOverlay loader = GameObject.Find("[Loading]").GetComponent<LoadingOverlay>();

        yield return new WaitForSeconds(1f);
        loader.message = "Cannot Find " + code;
        yield return new WaitForSeconds(1f);
        loader.isShown = false;

    }



    #endregion
}
