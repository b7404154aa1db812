/*
 * Builds a level by hand for the tests. It loads an empty level scene, sets the saved-progress
 * singletons and creates the managers, the cat, the camera rig, the HUD, the audio manager, the
 * callout and the ground as inactive objects wired field by field, which public fields then
 * expose. Level objects made with Add wait in their own list until Open splices them in after the
 * first three roots, so they wake after the world and before the cat, camera and HUD. The
 * constructor must run first, Add may come before or after Open, and Go, Touch, Hit, Velocity and
 * Lift act on the opened scene by sending what the HUD controller and the physics engine would
 * send.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// A level scene as its file holds it: objects made inactive and wired as the inspector would, woken by Open in scene
/// order. HUD animator states, moved by the test as the controller would: StartPanel (tag StartPanel, AutoDisableObject),
/// HUD, ShowPause (PauseGameFromAnimator pause), Pause (tag PauseMenu), HidePause (unpause), Options (tag OptionsMenu),
/// Instagram (tag InstagramMenu), LvlComplete (tag LvlCompleteMenu).
/// </summary>
public class LevelScene
{
    /// <summary>
    /// roots holds every top-level object the constructor builds, in creation order; levelRoots
    /// holds objects from Add made before Open. Open activates both in one combined order, so list
    /// order is wake order.
    /// </summary>
    public readonly List<GameObject> roots = new List<GameObject>(), levelRoots = new List<GameObject>();
    /// <summary>
    /// Set only by Open; from then on Add activates a new object at once instead of queueing it.
    /// </summary>
    public bool open;
    public UpdateManager updates; public StatisticsManager stats; public WorldHandle world; public AutoRotationManager autoRotation;
    public Camera camera; public QuickCameraTest cameraTest; public AudioSource music; public CameraBehaviour cameraRig;
    public AudioManager audio; public AudioMixerSnapshot paused, unpaused;
    public GameMenuBehaviour menu; public Animator hud, missionAnimator; public AudioSource hudAudio;
    public Text timer, hinkali, bugs, missionText;
    public GameObject missionPopup, instagramButton, buttonsInput, tiltInput, newInput;
    public LoadingScreen loading; public InstagramAndFriend instagram; public PictureInfoUI pictureInfo;
    /// <summary>
    /// Three slots, filled in BuildHud with inactive Star0..Star2 objects and handed to the
    /// completion menu.
    /// </summary>
    public PauseMenu pause; public LvlCompleteMenu complete; public GameObject[] stars = new GameObject[3];
    public UnityJellySprite body; public PlayerBehaviour cat; public Animator catAnimator; public AudioSource catAudio;
    public SphereCollider blob; public BlobEyes eyes; public CatCallout callout; public BoxCollider ground;

    public static MissionInfo Mission(MissionType type, int value) => new MissionInfo { missionType = type, missionValue = value };
    /// <summary>
    /// One second of mono data at 44100 Hz, used to fill each sound field; several fields often
    /// share one clip.
    /// </summary>
    public static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);
    public static Sprite Sprite(string name) => new Sprite { name = name };

    /// <summary>Loads the empty scene "Level&lt;chapter&gt;.&lt;level&gt;" (SceneBuilder cleared) after a fresh install, with the
    /// buttons scheme chosen unless controls is false, and builds the objects.</summary>
    public LevelScene(int chapter = 1, int level = 1, bool controls = true, params MissionInfo[] missions)
    {
        // The frame after LoadScene lets the load complete before the singletons below are set, so
        // the settings below apply to the level scene that is then active.
        EngineHost.SceneBuilder = null;
        // For example, chapter 1 and level 5 give "Level1.5", the name the scene tests compare
        // against SceneManager.GetActiveScene().
        SceneManager.LoadScene("Level" + chapter + "." + level);
        EngineHost.Frame();
        GameSettingsManager.Instance.LockAllElements();
        if (controls) GameSettingsManager.Instance.SelectButtons();
        // The completion tests read these indices back, for example expecting them to move from
        // chapter 1 level 5 to chapter 2 level 1.
        ChaptersController.Instance.CurrentChapterIndex = chapter;
        LevelsController.Instance.CurrentLevelIndex = level;
        // With no missions passed, params yields a zero-length array, not null.
        MissionManager.Instance.missionsInfo = missions;

        // Creation order matters: these three are roots 0 to 2, and Open inserts the level objects
        // at index 3, right before the cat.
        updates = Root("UpdateManager").AddComponent<UpdateManager>();
        stats = Root("StatisticsManager").AddComponent<StatisticsManager>();
        world = Root("World").AddComponent<WorldHandle>();
        // With 60 degrees per second, the tilt test's 0.25 s of holding a button gives 60 × 0.25 =
        // 15 degrees of camera roll.
        world.rotationSpeed = 60f; world.backToStartRotationSpeed = 30f;
        BuildCat();
        var rig = Root("CameraRig");
        // Same height as the cat's start, so the rig begins level with it.
        rig.transform.position = new Vector3(0f, 1.05f, -10f);
        cameraRig = rig.AddComponent<CameraBehaviour>();
        // Tagged MainCamera so Camera.main finds this camera.
        var cam = Obj("Main Camera", rig, "MainCamera");
        camera = cam.AddComponent<Camera>();
        music = cam.AddComponent<AudioSource>();
        cameraTest = cam.AddComponent<QuickCameraTest>();
        cameraTest.camera = camera;
        BuildHud();
        // Both snapshots share one mixer, so tests can compare mixer.currentSnapshot with paused
        // or unpaused by reference.
        var mixer = new AudioMixer();
        paused = new AudioMixerSnapshot(mixer, "Paused");
        unpaused = new AudioMixerSnapshot(mixer, "Unpaused");
        audio = Root("AudioManager").AddComponent<AudioManager>();
        audio.mixer = mixer; audio.paused = paused; audio.unpaused = unpaused;
        BuildCallout();
        // Centre y -0.5 with height 1 puts the box between -1 and 0, so the ground's top is y = 0;
        // the 200-unit width covers any x the tests move the cat to.
        ground = Root("Ground", "Platform").AddComponent<BoxCollider>();
        ground.center = new Vector3(0f, -0.5f, 0f); ground.size = new Vector3(200f, 1f, 10f);
    }

    /// <summary>
    /// Builds the player on one root: the jelly body, its animator, PlayerBehaviour with every
    /// sound field on one shared clip, the trigger child tagged Blob, and the eyes.
    /// </summary>
    void BuildCat()
    {
        var go = Root("Cat");
        go.layer = 8;
        // y = 1.05 is the height Lift treats as standing on the ground.
        go.transform.position = new Vector3(0f, 1.05f, 0f);
        body = go.AddComponent<UnityJellySprite>();
        body.m_PhysicsMaterial = new PhysicMaterial("Jelly");
        catAnimator = go.AddComponent<Animator>();
        catAnimator.SetInteger("IdleTooLong", -1);
        cat = go.AddComponent<PlayerBehaviour>();
        // GetComponent, not AddComponent: catAudio is whichever AudioSource the components added
        // above brought with them, or null if none did.
        catAudio = go.GetComponent<AudioSource>();
        var sound = Clip("cat");
        cat.jumpSound = cat.springJumpSound = cat.landingSound = cat.bugCollectSound = cat.growUpSound = cat.getEatingCat = sound;
        cat.whistleCat = cat.huuuCat = cat.yeahSound = cat.mrrrCat = cat.uhmfCat = cat.burpCat = sound;
        cat.scaryCat = cat.randomSounds = cat.randomFlySound = new[] { sound };
        cat.maxVelocity = 10f; cat.maxVelocityForLanding = 4f; cat.minCollisionRepeatTime = 0.5f;
        cat.platformLayer = 1;
        // The curve ends at 0.1; the growth test expects each dumpling eaten to add 0.1 to the
        // body's scale.
        cat.scaleCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.1f));
        // Instances of this prefab are named "LostHinkali(Clone)", the name the growth test
        // counts.
        cat.lostHinlkali = EngineHost.Prefab("LostHinkali").transform;
        cat.catSprite = new CatSprite { smallCat = Sprite("small"), mediumCat = Sprite("medium"), hugeCat = Sprite("huge") };
        // Created inactive; Touch drops every trigger message while this object is inactive in the
        // hierarchy, so messages only flow once it has been switched on.
        var trigger = cat.triggerForColliding = Obj("BlobTrigger", go, "Blob", false);
        trigger.layer = 8;
        blob = trigger.AddComponent<SphereCollider>();
        blob.isTrigger = true; blob.radius = 1f;
        var eyesGo = Obj("Eyes", go);
        eyesGo.AddComponent<SpriteRenderer>();
        eyes = eyesGo.AddComponent<BlobEyes>();
        eyes.m_PupilLeft = Obj("PupilLeft", eyesGo); eyes.m_PupilRight = Obj("PupilRight", eyesGo);
        eyes.eyesSpeed = 5f;
        cat.eyesTransform = eyesGo.transform;
    }

    /// <summary>
    /// Builds the GameMenu root: one Animator whose states carry the tags listed in the class
    /// summary, and the GameMenuBehaviour wired to its texts, popup, input panels, candy slots and
    /// the loading, Instagram, pause and completion panels.
    /// </summary>
    void BuildHud()
    {
        var go = Root("GameMenu");
        hud = go.AddComponent<Animator>();
        go.AddComponent<Canvas>();
        hudAudio = go.AddComponent<AudioSource>();
        hud.AddState("StartPanel", "StartPanel");
        hud.AddBehaviour<AutoDisableObject>("StartPanel");
        hud.AddState("HUD");
        // Entering ShowPause runs a PauseGameFromAnimator with pause set; HidePause gets one left
        // at its default.
        hud.AddBehaviour<PauseGameFromAnimator>("ShowPause").pause = true;
        hud.AddState("Pause", "PauseMenu");
        hud.AddBehaviour<PauseGameFromAnimator>("HidePause");
        hud.AddState("Options", "OptionsMenu");
        hud.AddState("Instagram", "InstagramMenu");
        hud.AddState("LvlComplete", "LvlCompleteMenu");
        menu = go.AddComponent<GameMenuBehaviour>();
        menu.missionCompletedSound = menu.levelCompleteSound = menu.instaShot = Clip("hud");
        menu.timerText = timer = Text("Timer", go);
        menu.tHinkaliCount = hinkali = Text("HinkaliCount", go);
        menu.tBugsCount = bugs = Text("BugsCount", go);
        // Starts hidden. Show is added with 2 as its third argument, and the collecting test
        // expects the popup gone 2.1 s after it appears.
        missionPopup = menu.missionCompleted = Obj("MissionCompleted", go, null, false);
        missionAnimator = missionPopup.AddComponent<Animator>();
        missionAnimator.AddState("Show", null, 2f);
        menu.missionText = missionText = Text("MissionText", missionPopup);
        instagramButton = menu.instagramButton = Obj("InstagramButton", go, null, false);
        instagramButton.AddComponent<Animator>().AddState("InstagramButtonIn", null, 0.5f);
        buttonsInput = menu.buttonsInput = Obj("ButtonsInput", go);
        tiltInput = menu.accelerometerInput = Obj("AccelerometerInput", go);
        newInput = menu.newControlSystemInput = Obj("NewControlSystemInput", go);
        // ConvertAll keeps this order, so candyImages[1] belongs to OBJETC_2, the candy the
        // collecting test picks up.
        var ids = new[] { NeededObject.OBJECT_1, NeededObject.OBJETC_2, NeededObject.OBJETC_3 };
        // Enum ToString gives member names, so objects are named like "CandyOBJECT_1". Each candy
        // starts hidden and its outline shown; the collecting test expects the pair to swap for
        // the candy collected.
        menu.candyImages = Array.ConvertAll(ids, id => new CandyObjectUI { id = id, candyObject = Obj("Candy" + id, go, null, false), candyOutlineObject = Obj("CandyOutline" + id, go) });
        autoRotation = go.AddComponent<AutoRotationManager>();

        var l = menu.loadingScreen = Obj("LoadingScreen", go, null, false);
        l.AddComponent<Image>();
        loading = l.AddComponent<LoadingScreen>();
        loading.loadingProgressText = Text("Progress", l);
        // waitTime 0.5 stays under the 0.6 s and 1 s that the tests wait before they check the
        // active scene.
        loading.waitTime = 0.5f;

        instagram = Obj("Instagram", go).AddComponent<InstagramAndFriend>();
        // Starts hidden; the escape test switches it on and expects only HideScreenshot to hide it
        // again.
        var pi = Obj("PictureInfo", instagram.gameObject, null, false);
        pictureInfo = instagram.instagramInfo = pi.AddComponent<PictureInfoUI>();
        pictureInfo.pictureSprite = Obj("Picture", pi).AddComponent<Image>();
        pictureInfo.pictureCaption = Text("Caption", pi); pictureInfo.pictureDescription = Text("Description", pi);

        // Hidden until Go reaches Pause or Options.
        var p = Obj("PauseMenu", go, null, false);
        pause = p.AddComponent<PauseMenu>();
        pause.hinkaliCount = Counter("Hinkali", p); pause.bugsCount = Counter("Bugs", p);
        pause.missionsText = Texts("Mission", p); pause.missionsCompletedStatus = Marks(p);

        // Hidden until Go reaches LvlComplete.
        var c = Obj("LvlCompleteMenu", go, null, false);
        complete = c.AddComponent<LvlCompleteMenu>();
        complete.hinkaliCount = Counter("Hinkali", c); complete.bugsCount = Counter("Bugs", c);
        complete.journeyDuration = Text("Time", c); complete.bestJourneyDuration = Text("BestTime", c);
        complete.missionsText = Texts("Mission", c); complete.missionsCompletedStatus = Marks(c);
        // All stars start hidden; the completion test expects the first two to be shown for a
        // two-star result.
        for (int i = 0; i < 3; i++) stars[i] = Obj("Star" + i, c, null, false);
        complete.lvlCompleteStars = stars;
        // An empty array rather than null.
        complete.mainCharacters = new CharacterInfo[0];
    }

    /// <summary>
    /// Builds the cat's speech bubble: a canvas holding the bubble and an idle icon, both starting
    /// at alpha 0. Each text pool holds a single line, so tests can assert the exact words, for
    /// example "full" after the seventh dumpling.
    /// </summary>
    void BuildCallout()
    {
        var go = Root("CatCallout");
        callout = go.AddComponent<CatCallout>();
        var canvas = Obj("Canvas", go);
        callout.calloutCanvas = canvas.AddComponent<RectTransform>();
        canvas.transform.localPosition = new Vector3(1f, 1f, 0f);
        callout.calloutParent = Obj("Parent", canvas).AddComponent<RectTransform>();
        var bubble = Obj("Bubble", canvas);
        callout.canvasGroup = bubble.AddComponent<CanvasGroup>();
        callout.canvasGroup.alpha = 0f;
        bubble.AddComponent<Animator>().AddBehaviour<AnimatorEvents>();
        callout.calluotText = Text("Text", bubble);
        var idle = Obj("Idle", canvas);
        callout.idleCanvasGroup = idle.AddComponent<CanvasGroup>();
        callout.idleCanvasGroup.alpha = 0f;
        callout.idleCalloutAnimator = idle.AddComponent<Animator>();
        callout.idleImage = idle.AddComponent<Image>();
        callout.idleSprites = new[] { Sprite("whistle"), Sprite("sleep") };
        callout.hittedText = new[] { "ouch" }; callout.eatingText = new[] { "yummy" }; callout.shockText = new[] { "wow" };
        callout.landingText = new[] { "boom" }; callout.finishLvlText = new[] { "hooray" }; callout.randomText = new[] { "meow" };
        callout.tiredText = new[] { "full" }; callout.sadnessText = new[] { "sad" }; callout.happyText = new[] { "happy" };
        callout.zoomTriggerDuration = callout.landingCalloutDur = callout.hittedCalloutDur = callout.eatCalloutDur = callout.endLevelCalloutDur = 1f;
        // Must run after BuildCat, which sets cat; the constructor calls them in that order.
        cat.catCallout = callout;
    }

    /// <summary>A level object: a new inactive root with a trigger BoxCollider (tagged if given) and T, set up, then
    /// woken with the scene by Open (at once if the scene is open).</summary>
    public T Add<T>(string name, string tag = null, Action<T> setup = null, Vector3 position = default(Vector3)) where T : Component
    {
        var go = new GameObject(name);
        // Setup below runs while the object is still inactive, so its field values are in place
        // before the object first wakes.
        go.SetActive(false);
        if (tag != null) go.tag = tag;
        go.transform.position = position;
        // Every level object gets this trigger box first. When T is BoxCollider, the next line
        // finds it instead of adding a second one, and Touch always finds a collider.
        go.AddComponent<BoxCollider>().isTrigger = true;
        var c = go.GetComponent<T>() ?? go.AddComponent<T>();
        if (setup != null) setup(c);
        // Before Open the object is queued and stays inactive; after Open it wakes at once and
        // goes into neither list.
        if (open) go.SetActive(true); else levelRoots.Add(go);
        return c;
    }

    /// <summary>The level's end trigger, as its prefab holds it.</summary>
    public LevelEndTrigger AddEnd() => Add<LevelEndTrigger>("LevelEnd", null, e =>
    {
        // Added inside setup, so the sound source and animation exist before the trigger wakes.
        e.gameObject.AddComponent<AudioSource>();
        e.gameObject.AddComponent<Animation>().clip = new AnimationClip();
        e.endSound = Clip("end");
    });

    /// <summary>Wakes the scene: updates, statistics, world, the level's objects, then the rest; runs a frame (the HUD
    /// animator enters StartPanel); with begin, leaves the start panel and runs another frame.</summary>
    public LevelScene Open(bool begin = true)
    {
        open = true;
        var order = new List<GameObject>(roots);
        // Index 3 falls right after UpdateManager, StatisticsManager and World and before Cat.
        // With no level objects the order is unchanged.
        order.InsertRange(3, levelRoots);
        foreach (var g in order) g.SetActive(true);
        // One frame lets the HUD animator enter StartPanel. With begin false the HUD stays there;
        // the collecting test relies on this to show that the timer does not run on the start
        // panel.
        EngineHost.Frame();
        if (begin) { hud.SetState("HUD"); EngineHost.Frame(); }
        return this;
    }

    /// <summary>Moves the HUD controller through the states, switching the panels their clips show.</summary>
    public void Go(params string[] states)
    {
        foreach (var s in states)
        {
            hud.SetState(s);
            // Every state in the sequence sets both panels, so after Go("ShowPause", "Pause") the
            // pause panel is shown and the completion panel hidden.
            pause.gameObject.SetActive(s == "Pause" || s == "Options");
            complete.gameObject.SetActive(s == "LvlComplete");
        }
    }

    /// <summary>The physics engine's trigger messages between the Blob and a level object, both ways (none while either is off).</summary>
    public void Touch(string message, Component other)
    {
        // The first collider on the object is used. Objects from Add always have the trigger box,
        // while a component without any collider would make the next line throw.
        var c = other.GetComponent<Collider>();
        // Like the physics engine, sends nothing when the collider is disabled or either side is
        // inactive in the hierarchy.
        if (!c.enabled || !c.gameObject.activeInHierarchy || !blob.gameObject.activeInHierarchy) return;
        // The level object receives the Blob's sphere, and the cat receives the level object's
        // collider, matching the pair of trigger calls the engine makes.
        other.gameObject.SendMessage(message, blob);
        cat.gameObject.SendMessage(message, c);
    }
    public void Enter(Component other) => Touch("OnTriggerEnter", other);
    public void Exit(Component other) => Touch("OnTriggerExit", other);

    /// <summary>A collision of the body's central point with the collider, as the physics engine sends it.</summary>
    public void Hit(Collider other, Vector3 point, Vector3 normal) =>
        body.CentralPoint.GameObject.SendMessage("OnCollisionEnter", new Collision(other, new ContactPoint(point, normal)));

    /// <summary>
    /// Reads and writes the central point's rigidbody directly; tests zero it before a jump so the
    /// expected speeds, such as 20 or 40, are exact.
    /// </summary>
    public Vector3 Velocity { get => body.CentralPoint.Body3D.velocity; set => body.CentralPoint.Body3D.velocity = value; }
    /// <summary>Puts the cat at the given height over the ground (0 = standing on it).</summary>
    public void Lift(float height) => body.transform.position = new Vector3(body.transform.position.x, 1.05f + height, 0f);

    /// <summary>
    /// Inactive and appended to roots, so Open wakes roots in creation order.
    /// </summary>
    GameObject Root(string name, string tag = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (tag != null) go.tag = tag;
        roots.Add(go);
        return go;
    }
    static GameObject Obj(string name, GameObject parent, string tag = null, bool active = true)
    {
        var go = new GameObject(name);
        // worldPositionStays false keeps the child at local zero under its parent.
        go.transform.SetParent(parent.transform, false);
        if (tag != null) go.tag = tag;
        // A child left active still does not wake until its root does, since activeInHierarchy
        // needs the whole chain.
        go.SetActive(active);
        return go;
    }
    static Text Text(string name, GameObject parent) => Obj(name, parent).AddComponent<Text>();
    /// <summary>
    /// The Text is added before ResultCounterUI so the counter has its label on the same object;
    /// tests read that label through Shown. With duration 0.5, the tests' 1 s wait lets the count
    /// finish.
    /// </summary>
    static ResultCounterUI Counter(string name, GameObject parent)
    {
        var t = Obj(name, parent);
        t.AddComponent<Text>();
        var r = t.AddComponent<ResultCounterUI>();
        r.duration = 0.5f;
        return r;
    }
    /// <summary>
    /// String plus int gives names like Mission0, Mission1 and Mission2.
    /// </summary>
    static Text[] Texts(string name, GameObject parent) => new[] { Text(name + 0, parent), Text(name + 1, parent), Text(name + 2, parent) };
    static Image[] Marks(GameObject parent)
    {
        var l = new Image[3];
        // Done0..Done2 start hidden; tests expect only the marks of completed missions to be
        // shown.
        for (int i = 0; i < 3; i++) l[i] = Obj("Done" + i, parent, null, false).AddComponent<Image>();
        return l;
    }
}
