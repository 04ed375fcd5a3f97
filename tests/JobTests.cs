/*
 * Drives the app end to end through its scenes: each test resets the shared engine state, points
 * persistent data at a fresh temporary directory and loads the Main scene. It then taps labelled
 * controls through Program, advances Engine by set amounts, and feeds link and camera events
 * through DeepLinkManager and TrackerManager before asserting on found objects, logs and files.
 * The helpers build on one another in order: Start can queue a deep link before loading Main,
 * OpenDino adds a tap on the dinosaurs bundle, and SeeTrex starts tracking and reports the trex
 * target as found. The last tests pin single rules on their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using EvsaVan;
using ImaginationOverflow.UniversalDeepLinking;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs, run through the example's scenes and prefabs on the stand-in engine.
/// </summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so every test gets its own temporary
    /// directory. Dispose deletes it together with anything the app saved there, such as the
    /// unpacked bundle and the gallery.
    /// </summary>
    readonly string data = Directory.CreateTempSubdirectory("evsavan").FullName;

    public JobTests()
    {
        // The constructor runs Fresh, so every test starts from a reset engine. Tests that need a
        // second app start in the same test call Fresh again themselves.
        Fresh();
    }

    public void Dispose()
    {
        Directory.Delete(data, true);
    }

    /// <summary>
    /// Everything reset here is static and shared across tests. That is why the assembly turns off
    /// parallel test runs.
    /// </summary>
    void Fresh()
    {
        Engine.Reset();
        // Clears the GameSystem singleton so the next scene load builds a new one instead of
        // reusing the last test's.
        GameSystem.instance = null;
        Application.persistentDataPath = data;
        Scenes.Register();
    }

    /// <summary>
    /// The link is activated before Main loads. No handler is subscribed yet, so DeepLinkManager
    /// keeps the link waiting and hands it to the first subscriber.
    /// </summary>
    static void Start(string link = null)
    {
        if (link != null)
            DeepLinkManager.Instance.Activate(link);
        SceneManager.LoadScene("Main");
        // This gives the app time to finish loading. In the first test the loading overlay is
        // still fully shown after 1 and has faded out after a further 1.5, so 3 covers both.
        Engine.Run(3);
    }

    static void OpenDino()
    {
        Start();
        Tap("dinosaurs");
        Engine.Run(3);
    }

    /// <summary>
    /// Explore must be tapped first. See returns false while the object tracker is stopped, and the
    /// tracker only starts on that tap.
    /// </summary>
    static void SeeTrex()
    {
        OpenDino();
        Tap("explore");
        Assert.True(TrackerManager.Instance.See("trex", true));
    }

    static void Tap(string label)
    {
        // Program.Tap returns null when nothing tappable carries the label, for example the dimmed
        // space bundle. The non-null check makes a missed tap fail at once.
        Assert.NotNull(Program.Tap(label));
    }

    static T Get<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    static Transform Assets(string target)
    {
        // The assets child is looked up through its parent's transform. This finds it even while
        // inactive, which the tracking tests rely on when content is hidden.
        return GameObject.Find(target + "_AR").transform.Find("assets");
    }

    static GameObject TrackingUI => GameObject.Find("ARCamera").transform.Find("TrackingUI").gameObject;

    // ==========
    [Fact]
    public void StartLoadsSettingsDeviceUserAndBundlesThenFadesTheOverlay()
    {
        SceneManager.LoadScene("Main");
        Engine.Run(1);
        var system = GameSystem.instance;
        Assert.Equal("EvsaVan", system.app.name);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, system.device.guid);
        Assert.Equal(system.device.guid, system.user.guid);
        Assert.Equal(3, system.bundles.Count);
        var overlay = Get<CanvasGroup>("[Loading]");
        Assert.Equal(1, overlay.alpha);
        Engine.Run(1.5f);
        Assert.Equal(0, overlay.alpha);
        Assert.False(overlay.blocksRaycasts);

        // without the bundle list the app starts with none
        var list = Path.Combine(AppContext.BaseDirectory, "Resources", "EvsaVan", "bundlelist.json");
        // The bundle list lives in the shared build output. It is renamed rather than deleted, and
        // the finally block puts it back so later tests still find three bundles.
        File.Move(list, list + ".off");
        try
        {
            Fresh();
            Start();
            Assert.Empty(GameSystem.instance.bundles);
            Assert.Equal(0, Get<CanvasGroup>("[Loading]").alpha);
        }
        finally
        {
            File.Move(list + ".off", list);
        }
    }

    /// <summary>
    /// Bundles are listed in order, and the inactive one (space) is drawn at half alpha. Because it
    /// is not interactable, tapping it finds nothing.
    /// </summary>
    [Fact]
    public void BundleListShowsEachBundleAndDimsTheInactiveOne()
    {
        Start();
        var buttons = GameObject.Find("Bundles").transform.Cast<Transform>().ToList();
        Assert.Equal(new[] { "DINOSAURS", "SHIPS", "SPACE" }, buttons.Select(b => b.Find("Title").GetComponent<Text>().text));
        Assert.Equal("Hall of Giants", buttons[0].Find("Subtitle").GetComponent<Text>().text);
        var space = buttons[2].GetComponent<CanvasGroup>();
        Assert.Equal(0.5f, space.alpha);
        Assert.False(space.interactable);
        Assert.Null(Program.Tap("space"));
    }

    [Fact]
    public void TappingABundleLoadsItAndOpensTheCamera()
    {
        Start();
        Tap("dinosaurs");
        // The loading message is checked after only 0.1, while the bundle is still loading. The
        // further 2 lets the package unpack and the AR camera scene appear.
        Engine.Run(0.1f);
        Assert.Equal("Loading Exhibit DINO", Get<Text>("Message").text);
        Engine.Run(2);
        var bundle = GameSystem.instance.activeBundle;
        Assert.Equal(3, bundle.experiences.Count);
        Assert.True(bundle.BundleResource != null);
        Assert.NotNull(GameObject.Find("ARCamera"));
    }

    /// <summary>
    /// Ships has no package. The error text shows after 1.5, and by 3 the overlay is hidden with no
    /// AR camera created.
    /// </summary>
    [Fact]
    public void ABundleWithoutItsPackageSaysSoAndHidesTheOverlay()
    {
        Start();
        Tap("ships");
        Engine.Run(1.5f);
        Assert.Equal("Cannot Find ships", Get<Text>("Message").text);
        Engine.Run(1.5f);
        var overlay = Get<LoadingOverlay>("[Loading]");
        Assert.False(overlay.isShown);
        Assert.Equal(0, overlay.canvasGroup.alpha);
        Assert.Null(GameObject.Find("ARCamera"));
    }

    /// <summary>
    /// There are four cases: a code opens its bundle even when written in capitals (DINO gives
    /// dino), a link without a code stays on the list, an unknown code shows the error, and a link
    /// arriving while the app runs opens the bundle. The last case logs Deeplink exactly once.
    /// </summary>
    [Fact]
    public void ADeepLinkWithACodeOpensThatBundle()
    {
        Start("evsavan://open?code=DINO");
        Assert.Equal("dino", GameSystem.instance.activeBundle.code);
        Assert.NotNull(GameObject.Find("ARCamera"));

        Fresh();
        Start("evsavan://open");
        Assert.NotNull(GameObject.Find("Bundles"));
        Assert.Null(GameObject.Find("ARCamera"));

        Fresh();
        Start("evsavan://open?code=nope");
        Assert.Equal("Cannot Find nope", Get<Text>("Message").text);
        Assert.False(Get<LoadingOverlay>("[Loading]").isShown);

        // while the app runs, after the list's scene has loaded again
        Fresh();
        OpenDino();
        Tap("Back");
        Engine.Run(1);
        // Here the link arrives after the list scene has loaded again, so a handler already exists
        // and the link is delivered at once rather than kept waiting.
        DeepLinkManager.Instance.Activate("evsavan://open?code=dino");
        Engine.Run(3);
        Assert.NotNull(GameObject.Find("ARCamera"));
        Assert.Single(Debug.logs, "Deeplink");
    }

    [Fact]
    public void SplashShowsTheBundleAndHoldsTheTrackerUntilClosed()
    {
        OpenDino();
        var splash = GameObject.Find("Splash").GetComponent<ExperienceSplash>();
        Assert.Equal(new[] { "Dinosaurs", "Hall of Giants", "Point your camera at the posters to meet the giants of the past." },
            new[] { splash.title.text, splash.subtitle.text, splash.description.text });
        var tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        // The splash holds the tracker stopped until explore is tapped.
        Assert.False(tracker.isRunning);
        Tap("explore");
        Assert.True(tracker.isRunning);
    }

    [Fact]
    public void ExperienceListShowsActiveExperiencesWithTheirOrTheDefaultImage()
    {
        OpenDino();
        var items = GameObject.Find("Splash").transform.Find("Experiences").Cast<Transform>().Select(t => t.GetComponent<UIExperienceListItem>()).ToList();
        Assert.Equal(new[] { "Tyrannosaurus rex", "Ammonite" }, items.Select(i => i.textTitle.text));
        // Ammonite has no preview of its own and falls back to the image named
        // defaultExperinceImage. A third experience in the bundle is left out of the list as
        // inactive.
        Assert.Equal(new[] { "trex", "defaultExperinceImage" }, items.Select(i => i.imagePreview.texture.name));
    }

    [Fact]
    public void ContentIsPlacedPerAssetWithTheRightPrefab()
    {
        OpenDino();
        var trex = Assets("trex");
        Assert.Equal(new[] { "trex-info", "trex-booth", "trex-guide", "trex-skull" }, trex.Cast<Transform>().Select(t => t.name));
        Assert.NotNull(trex.Find("trex-info").GetComponent<PrefabInfoBox>());
        Assert.NotNull(trex.Find("trex-booth").GetComponent<PrefabPhotobooth>());
        Assert.NotNull(trex.Find("trex-skull").Find("Skull(Clone)"));
        var ammonite = Assets("ammonite");
        Assert.Equal(new[] { "ammonite-info", "ammonite-cast", "ammonite-hologram" }, ammonite.Cast<Transform>().Select(t => t.name));
        Assert.NotNull(ammonite.Find("ammonite-cast").Find("Notice"));
        Assert.NotNull(ammonite.Find("ammonite-hologram").Find("Notice"));

        var info = trex.Find("trex-info");
        // The info box takes its position, rotation and scale from its asset entry: y 0.2, a 90
        // degree turn and half scale.
        Assert.Equal(new[] { 0.2f, 90f, 0.5f }, new[] { info.localPosition.y, info.localEulerAngles.y, info.localScale.x });
        // a scale of 0 keeps the prefab's own
        var guide = trex.Find("trex-guide");
        Assert.Equal(new[] { 0.3f, 180f, 1f }, new[] { guide.localPosition.x, guide.localEulerAngles.y, guide.localScale.x });
    }

    [Fact]
    public void TargetDatabaseComesFromThePackageOrTheOverride()
    {
        OpenDino();
        // The package is unpacked under persistent data in a folder named after the bundle code.
        // The trackables come from its dataset in XML order, and content stays hidden until a
        // target is found.
        Assert.True(File.Exists(Path.Combine(data, "dino", "dataset.dat")));
        Assert.Equal(new[] { "trex", "ammonite" }, TrackerManager.Instance.GetStateManager().GetTrackableBehaviours().Select(t => t.TrackableName));
        Assert.False(Assets("trex").gameObject.activeSelf);
        Assert.Null(GameObject.Find("OverrideDatabase"));

        Fresh();
        // This override dataset names only trex and has an empty .dat. It replaces the package
        // dataset, so a single trackable is made.
        var folder = Directory.CreateDirectory(Path.Combine(data, "dino", "override")).FullName;
        File.WriteAllText(Path.Combine(folder, "dataset.xml"), "<Dataset><ImageTarget name=\"trex\"/></Dataset>");
        File.WriteAllText(Path.Combine(folder, "dataset.dat"), "");
        OpenDino();
        Assert.Equal(new[] { "trex" }, TrackerManager.Instance.GetStateManager().GetTrackableBehaviours().Select(t => t.TrackableName));
        Assert.NotNull(GameObject.Find("OverrideDatabase"));
    }

    [Fact]
    public void FindingATargetShowsItsContentAndLosingItHidesIt()
    {
        SeeTrex();
        Assert.True(Assets("trex").gameObject.activeSelf);
        Assert.False(TrackingUI.activeSelf);
        Assert.False(VuforiaRenderer.Instance.paused);
        // Losing the target hides its content and brings back the tracking UI.
        TrackerManager.Instance.See("trex", false);
        Assert.False(Assets("trex").gameObject.activeSelf);
        Assert.True(TrackingUI.activeSelf);

        // Finding ammonite pauses the camera renderer, and losing it resumes the renderer.
        TrackerManager.Instance.See("ammonite", true);
        Assert.True(VuforiaRenderer.Instance.paused);
        TrackerManager.Instance.See("ammonite", false);
        Assert.False(VuforiaRenderer.Instance.paused);
    }

    [Fact]
    public void InfoBoxShowsItsTextsVideoImageAndAudio()
    {
        SeeTrex();
        var movie = Assets("trex").Find("trex-info").GetComponent<PrefabInfoBox>();
        Assert.Equal(new[] { "T. rex", "How long were its arms?", "About 1 m" }, new[] { movie.textTitle.text, movie.textQuestion.text, movie.textAnswer.text });
        // The trex info box carries a video, while the ammonite one carries an image and audio.
        // PlayAudio toggles between playing and stopped, and Close hides the content and resumes
        // the camera.
        Assert.Equal("trex.mp4", movie.videoControl.loadedName);
        Assert.True(movie.videoControl.isPlaying);
        Tap("PauseVideo");
        Assert.False(movie.videoControl.isPlaying);
        Tap("PlayVideo");
        Assert.True(movie.videoControl.isPlaying);
        TrackerManager.Instance.See("trex", false);

        TrackerManager.Instance.See("ammonite", true);
        var picture = Assets("ammonite").Find("ammonite-info").GetComponent<PrefabInfoBox>();
        Assert.Equal("ammonite", picture.imageHeader.texture.name);
        Tap("PlayAudio");
        Assert.True(picture.soundPlayer.isPlaying);
        Tap("PlayAudio");
        Assert.False(picture.soundPlayer.isPlaying);
        Tap("Close");
        Assert.False(Assets("ammonite").gameObject.activeSelf);
        Assert.False(VuforiaRenderer.Instance.paused);
    }

    [Fact]
    public void PhotoBoothSavesOnePhotoAndResumesTheCamera()
    {
        SeeTrex();
        Tap("TakePhoto");
        Assert.True(VuforiaRenderer.Instance.paused);
        Engine.Run(0.1f);
        // A second TakePhoto 0.1 later still leaves exactly one Screenie log and one gallery file
        // starting with EvsaVan_.
        Tap("TakePhoto");
        Engine.Run(2);
        Assert.Single(Debug.logs, "Screenie!");
        Assert.StartsWith("EvsaVan_", Path.GetFileName(Assert.Single(Directory.GetFiles(Path.Combine(data, "Gallery")))));
        Tap("ClosePhoto");
        Assert.False(VuforiaRenderer.Instance.paused);
    }

    [Fact]
    public void CharacterWavesAndSpeaksAndPlaysItsAudio()
    {
        SeeTrex();
        var character = Assets("trex").Find("trex-guide").GetComponent<PrefabCharacter>();
        Assert.True(character.audioclip.isPlaying);
        Tap("Wave");
        Assert.True(character.anim.GetBool("waving"));
        Tap("Speech");
        Assert.True(character.anim.GetBool("speaking"));
        Assert.False(character.anim.GetBool("waving"));
        Tap("Speech");
        Assert.False(character.anim.GetBool("speaking"));
    }

    [Fact]
    public void TouchMovesAndScalesTheCharacterAndResetRestores()
    {
        SeeTrex();
        var guide = Assets("trex").Find("trex-guide");
        Program.Execute("touch 100 100 -50 -50");
        // The expected values are compared within 0.001. One touch point moves the character, and
        // two points scale it.
        Assert.Equal(-0.0707f, guide.localPosition.z, 0.001f);
        Program.Execute("touch 100 100 -50 -50 300 300 50 50");
        Assert.Equal(1.1414f, guide.localScale.x, 0.001f);
        Tap("Reset");
        // Reset restores the placed position and scale: x 0.3, z 0 and scale 1.
        Assert.Equal(new[] { 0.3f, 0f, 1f }, new[] { guide.localPosition.x, guide.localPosition.z, guide.localScale.x });
    }

    [Fact]
    public void CameraControlsPauseHideAndToggleTracking()
    {
        OpenDino();
        Tap("explore");
        Tap("PauseCamera");
        Assert.True(VuforiaRenderer.Instance.paused);
        Assert.False(TrackingUI.activeSelf);
        Tap("ResumeCamera");
        Assert.False(VuforiaRenderer.Instance.paused);
        Assert.True(TrackingUI.activeSelf);
        Tap("HideUI");
        Assert.False(TrackingUI.activeSelf);
        Tap("TrackingOff");
        Assert.False(TrackerManager.Instance.GetTracker<ObjectTracker>().isRunning);
        Tap("TrackingOn");
        Assert.True(TrackerManager.Instance.GetTracker<ObjectTracker>().isRunning);
    }

    [Fact]
    public void BackReturnsToTheListAndQuitEnds()
    {
        OpenDino();
        Tap("Back");
        Engine.Run(1);
        Assert.Equal(0, Get<CanvasGroup>("[Loading]").alpha);
        Assert.Equal(3, GameObject.Find("Bundles").transform.Cast<Transform>().Count());
        // Execute returns false for tap quit. Going back fades the overlay within 1 and rebuilds
        // all three bundle buttons.
        Assert.False(Program.Execute("tap quit"));
    }

    [Fact]
    public void AnalyticsEventReachesTheMessageQueueAsJson()
    {
        Start();
        var system = GameSystem.instance;
        system.analytics.LogEvent("Opened the list");
        var message = system.messageQueue.messages.Last();
        Assert.Equal("AnalyticEvent", message.destination);
        var json = JObject.Parse(message.message);
        // User and device are expected to hold the same guid because the user takes the device
        // guid at start.
        Assert.Equal(new[] { system.app.guid, system.device.guid, system.device.guid, "Opened the list" },
            new[] { "application", "user", "device", "data" }.Select(k => (string)json[k]));
    }

    [Fact]
    public async Task NetSystemPostsTheFormAndLogsTheAnswer()
    {
        // Binding to port 0 lets the system pick a free port. The port is then released and reused
        // for the HttpListener prefix.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
        free.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        // GetContext blocks until the request arrives, so the server runs on a worker thread and
        // returns the form body it read.
        var received = Task.Run(() =>
        {
            var context = listener.GetContext();
            var body = new StreamReader(context.Request.InputStream).ReadToEnd();
            var answer = System.Text.Encoding.UTF8.GetBytes("stored");
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
            return body;
        });
        Start();
        GameSystem.instance.netSystem.POST(new Dictionary<string, string> { { "action", "open" }, { "code", "dino" } }, url, "token");
        Engine.Run(0.1f);
        // The dictionary is sent form-encoded in insertion order. The server's answer, stored, is
        // expected in the log after 0.1.
        Assert.Equal("action=open&code=dino", await received);
        Assert.Contains("stored", Debug.logs);
    }

    [Fact]
    public void HintFadesAfterItsTimeAndStopsTakingInput()
    {
        OpenDino();
        var hint = Get<CanvasGroup>("HintCanvas");
        Assert.Equal(1, hint.alpha);
        Engine.Run(5);
        // The hint fades to 0.001 rather than 0, and it stops taking input.
        Assert.Equal(0.001f, hint.alpha);
        Assert.False(hint.interactable);
    }

    // ==========
    // Rules that the jobs rest on
    // ==========
    [Theory]
    [InlineData(false, true)]
    [InlineData(true, true)]
    [InlineData(true, false)]
    public void InitUserTakesTheDefaultUserOrRequiresOne(bool tracking, bool withDefault)
    {
        var properties = Resources.Load<Properties>("Properties");
        properties.userTracking = tracking;
        if (withDefault)
        {
            properties.defaultUser = ScriptableObject.CreateInstance<DefaultUser>();
            properties.defaultUser.user.guid = "curator";
        }
        Start();
        Assert.Equal(withDefault ? "curator" : null, GameSystem.instance.user?.guid);
    }

    [Fact]
    public void OverrideDatabaseNeedsBothFiles()
    {
        var database = new GameObject().AddComponent<ExperienceDatabase>();
        var folder = Directory.CreateDirectory(Path.Combine(data, "code", "override")).FullName;
        File.WriteAllText(Path.Combine(folder, "dataset.dat"), "");
        // A .dat without its .xml is not an override. Once an empty .xml exists the override
        // counts, so only the presence of both files is checked.
        Assert.False(database.CheckForOverrideDatabase("code"));
        File.WriteAllText(Path.Combine(folder, "dataset.xml"), "");
        Assert.True(database.CheckForOverrideDatabase("code"));
    }

    [Fact]
    public void TargetEventsTreatLimitedAsLost()
    {
        var content = new GameObject("content");
        var events = new GameObject("poster_AR").AddComponent<ARTargetEvents>();
        events.arTarget = content;
        // EXTENDED_TRACKED counts as found and shows the content. Moving to LIMITED counts as lost
        // and hides it again.
        events.OnTrackableStateChanged(TrackableBehaviour.Status.NO_POSE, TrackableBehaviour.Status.EXTENDED_TRACKED);
        Assert.True(content.activeSelf);
        events.OnTrackableStateChanged(TrackableBehaviour.Status.EXTENDED_TRACKED, TrackableBehaviour.Status.LIMITED);
        Assert.False(content.activeSelf);
    }
}
