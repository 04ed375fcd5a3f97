/*
 * Lays out the two scenes and the content prefabs in code, for the host to build. Register gives
 * Engine one builder per scene, run whenever that scene loads, and builds the five content prefabs
 * at once under Resources paths; the bundle-button and experience-item templates are built inside
 * the scene builders and reach only the list fields they are assigned to. Everything is created
 * while Engine is building, so Awake and OnEnable wait until a scene's roots are walked or a
 * template is instantiated. Child and Button name every part, which is what Program's tap and show
 * commands see.
 */
using EvsaVan;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The two scenes and the prefabs, laid out in code as the editor would have saved them.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.Scene("Main", MainScene);
        Engine.Scene("Camera", CameraScene);

        // Resources.Load finds these paths ignoring case and returns the template object itself.
        Engine.Prefab(() => Content("BundlePrefab"), "EvsaVan/Prefabs/BundlePrefab");
        Engine.Prefab(() =>
        {
            // The same bare content root as BundlePrefab, plus a Notice text.
            var missing = Content("MissingPrefab");
            Child(missing, "Notice").AddComponent<Text>().text = "Content missing";
            return missing;
        }, "EvsaVan/Prefabs/MissingPrefab");
        Engine.Prefab(InfoBox, "EvsaVan/Prefabs/infobox");
        Engine.Prefab(Photobooth, "EvsaVan/Prefabs/photobooth");
        Engine.Prefab(Character, "EvsaVan/Prefabs/character");
    }

    // ==========
    static void MainScene()
    {
        var system = new GameObject("[GameSystem]");
        // A MessageQueue made in code, so every load of Main gets a fresh one rather than a loaded
        // asset.
        system.AddComponent<GameSystem>().messageQueue = ScriptableObject.CreateInstance<MessageQueue>();
        system.AddComponent<NetSystem>();
        // Main and Camera each build their own [Loading] overlay, since a scene load destroys
        // roots not kept by DontDestroyOnLoad.
        Loading();

        var list = new GameObject("Bundles").AddComponent<BundleButtonList>();
        // A template with no path, so Resources.Load never returns it. Its listener targets this
        // template's BundleSelectButton, but Instantiate remaps delegates whose target is a copied
        // component: onClick is a serializable plain class whose call list is rebuilt, so each
        // copy's click launches its own bundle.
        list.bundleUIButton = Engine.Prefab(() =>
        {
            var item = new GameObject("BundleButton");
            var select = item.AddComponent<BundleSelectButton>();
            item.AddComponent<CanvasGroup>();
            item.AddComponent<RawImage>();
            Child(item, "Title").AddComponent<Text>();
            Child(item, "Subtitle").AddComponent<Text>();
            item.AddComponent<Button>().onClick.AddListener(select.LaunchBundle);
            return item;
        });

        var input = new GameObject("Input").AddComponent<InputHandler>();
        Button(input.gameObject, "Quit", input.Quit);
    }

    static void CameraScene()
    {
        var arCamera = new GameObject("ARCamera");
        arCamera.AddComponent<Camera>();
        // The control's fields are wired by hand here; each Controls button calls one of its
        // methods with a fixed flag.
        var control = arCamera.AddComponent<VuforiaCameraControl>();
        control.vuforiaUI = Child(arCamera, "TrackingUI");
        Child(control.vuforiaUI, "Hint").AddComponent<Text>().text = "Scan an exhibit";
        var controls = Child(arCamera, "Controls");
        Button(controls, "PauseCamera", () => control.VuforiaPause(true));
        Button(controls, "ResumeCamera", () => control.VuforiaPause(false));
        Button(controls, "HideUI", () => control.HideTrackingUI(true));
        Button(controls, "TrackingOn", () => control.ToggleVuforiaTracking(false));
        Button(controls, "TrackingOff", () => control.ToggleVuforiaTracking(true));

        new GameObject("CaptureAndSave").AddComponent<CaptureAndSave>();

        var database = new GameObject("[ExperienceDatabase]").AddComponent<ExperienceDatabase>();
        database.experienceContainer = Child(database.gameObject, "Experiences");
        database.debugUI = Child(database.gameObject, "Debug").AddComponent<UIDebug>();
        database.debugUI.overrideDatabaseUI = Child(database.debugUI.gameObject, "OverrideDatabase");
        database.debugUI.overrideDatabaseUI.AddComponent<Text>().text = "Override database";
        // Deactivated while building, so no OnDisable is sent: the object simply starts hidden and
        // the tree printout leaves it out.
        database.debugUI.overrideDatabaseUI.SetActive(false);

        var splash = new GameObject("Splash").AddComponent<ExperienceSplash>();
        splash.title = Child(splash.gameObject, "Title").AddComponent<Text>();
        splash.subtitle = Child(splash.gameObject, "Subtitle").AddComponent<Text>();
        splash.description = Child(splash.gameObject, "Description").AddComponent<Text>();
        var experiences = Child(splash.gameObject, "Experiences").AddComponent<UIExperienceList>();
        // Built like the bundle button template; on Instantiate, textTitle, textDescription and
        // imagePreview point at the copy's own children.
        experiences.experienceUIItem = Engine.Prefab(() =>
        {
            var item = new GameObject("ExperienceItem").AddComponent<UIExperienceListItem>();
            item.textTitle = Child(item.gameObject, "Title").AddComponent<Text>();
            item.textDescription = Child(item.gameObject, "Description").AddComponent<Text>();
            item.imagePreview = Child(item.gameObject, "Image").AddComponent<RawImage>();
            return item.gameObject;
        });
        // Deactivating the splash sends OnDisable down its active children and drops them from
        // Update, taps and the printout.
        Button(splash.gameObject, "Explore", () => splash.gameObject.SetActive(false));

        // Roots keep creation order, which sets the order of Start and Update calls and which
        // match Tap and FindObjectOfType take first.
        Loading();
        var back = new GameObject("Back").AddComponent<InputHandler>();
        Button(back.gameObject, "Back", () => back.SceneLoad("Main"));

        var hint = new GameObject("HintCanvas").AddComponent<FadeOut>();
        // FadeOut gets the CanvasGroup on its own object, assigned by hand rather than looked up.
        hint.canvasGroup = hint.gameObject.AddComponent<CanvasGroup>();
        hint.autoFadeTime = 5;
        Child(hint.gameObject, "Text").AddComponent<Text>().text = "Point your camera at an exhibit poster";
    }

    static void Loading()
    {
        var overlay = new GameObject("[Loading]").AddComponent<LoadingOverlay>();
        overlay.gameObject.AddComponent<CanvasGroup>();
        overlay.loadingTextUI = Child(overlay.gameObject, "Message").AddComponent<Text>();
        overlay.loadingAnimation = overlay.gameObject.AddComponent<Animator>();
        overlay.isShown = true;
    }

    // ==========
    static GameObject InfoBox()
    {
        // Root of the info takeover: texts, header image, video and buttons hang under the Canvas
        // child, whose CanvasGroup is infoCanvas.
        var root = Content("InfoBox");
        var info = root.AddComponent<PrefabInfoBox>();
        info.soundPlayer = root.AddComponent<AudioSource>();
        info.infoCanvas = Child(root, "Canvas").AddComponent<CanvasGroup>();
        var canvas = info.infoCanvas.gameObject;
        info.textTitle = Child(canvas, "Title").AddComponent<Text>();
        info.textSubtitle = Child(canvas, "Subtitle").AddComponent<Text>();
        info.textDescription = Child(canvas, "Description").AddComponent<Text>();
        info.textQuestion = Child(canvas, "Question").AddComponent<Text>();
        info.textChoice = Child(canvas, "Choice").AddComponent<Text>();
        info.answerToggle = Child(canvas, "Answer");
        info.textAnswer = info.answerToggle.AddComponent<Text>();
        info.imageHeader = Child(canvas, "Header").AddComponent<RawImage>();
        info.videoControl = Child(canvas, "Video").AddComponent<MediaPlayerCtrl>();
        info.videoControl.gameObject.AddComponent<RawImage>();
        // The video child starts inactive, hiding its PauseVideo button with it; PlayAudio starts
        // inactive too.
        info.videoControl.gameObject.SetActive(false);
        Button(info.videoControl.gameObject, "PauseVideo", info.PauseVideo);
        info.videoToggle = Button(canvas, "PlayVideo", info.PlayVideo);
        info.soundController = Button(canvas, "PlayAudio", info.PlayAudio);
        info.soundController.SetActive(false);
        Button(canvas, "Close", info.HideTakeover);
        root.GetComponent<Prefab>().OnAssetLoad.AddListener(info.PopulatePrefab);
        return root;
    }

    static GameObject Photobooth()
    {
        var root = Content("Photobooth");
        var booth = root.AddComponent<PrefabPhotobooth>();
        booth.photoName = "EvsaVan_";
        booth.flashLayer = Child(root, "Flash").AddComponent<CanvasGroup>();
        // The flash layer starts fully transparent; alpha is clamped to 0..1.
        booth.flashLayer.alpha = 0;
        booth.photoPreview = Child(root, "Preview");
        booth.photoPreview.AddComponent<RawImage>();
        Button(booth.photoPreview, "ClosePhoto", booth.HidePreviewPhoto);
        booth.photoWatermark = Child(root, "Watermark");
        booth.photoWatermark.AddComponent<Text>().text = "EvsaVan";
        booth.photoUI = Child(root, "UI");
        Button(booth.photoUI, "TakePhoto", booth.TakePhoto);
        booth.hideLayers.Add(booth.photoUI);
        root.GetComponent<Prefab>().OnAssetLoad.AddListener(booth.PopulatePrefab);
        return root;
    }

    static GameObject Character()
    {
        var root = Content("Character");
        var character = root.AddComponent<PrefabCharacter>();
        character.anim = root.AddComponent<Animator>();
        // SetBool declares both parameters, both false, so they are listed in parameters before
        // any script runs.
        character.anim.SetBool("waving", false);
        character.anim.SetBool("speaking", false);
        character.audioclip = root.AddComponent<AudioSource>();
        character.audioclip.clip = new AudioClip { name = "Greeting" };
        character.autoPlay = true;
        character.audioDelay = 0.5f;
        var pinch = root.AddComponent<PinchScale>();
        pinch.interactiveObject = root;
        Button(root, "Wave", character.Wave);
        Button(root, "Speech", character.Speech);
        Button(root, "Reset", pinch.Reset);
        return root;
    }

    // ==========
    static GameObject Content(string name)
    {
        var root = new GameObject(name);
        // Every content root carries a Prefab component; InfoBox and Photobooth fetch it to hook
        // their populate methods.
        root.AddComponent<Prefab>();
        return root;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        // Setting parent registers the child in the parent's list; while building no OnEnable
        // follows.
        child.transform.parent = parent.transform;
        return child;
    }

    static GameObject Button(GameObject parent, string name, UnityAction action)
    {
        var button = Child(parent, name);
        // Returning the child lets callers keep the button's object, as videoToggle and
        // soundController do.
        button.AddComponent<Button>().onClick.AddListener(action);
        return button;
    }
}
