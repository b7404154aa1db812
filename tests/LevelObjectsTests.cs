/*
 * Tests that drive the level's components inside the test engine host, one behaviour per test.
 * Each test builds its objects by hand, often inactive so that public and private fields are wired
 * before Awake, and usually opens a LevelScene before entering anything. It then moves the world
 * by sending trigger or collision messages, touches, or frames through Run, and asserts on
 * animator flags, positions, prefs-backed managers and achievement steps. The dialog and tutorial
 * fields are instance state filled by BuildDialog or BuildTutorials inside the test that needs
 * them. Every test ends with NoErrors, so a script exception fails it even when the asserts pass.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Ch = CharacterSelectController.CharacterType;
using Fr = MyFriendsManager.FriendType;

/// <summary>The level's creatures, triggers, newcomers, tutorial and photos.</summary>
public class LevelObjectsTests : GameTest
{
    /// <summary>An object under parent; inactive ones let a test wire fields before Awake, as a scene does.</summary>
    static GameObject Go(string name, GameObject parent = null, bool active = true, float x = 0f, float y = 0f)
    {
        var g = new GameObject(name);
        // SetParent with worldPositionStays false keeps the local values, so x and y are set
        // relative to the parent. For example, a pupil at -0.2 sits 0.2 left of its eyes.
        if (parent != null) g.transform.SetParent(parent.transform, false);
        g.transform.localPosition = new Vector3(x, y, 0f);
        // Deactivating last means components added afterwards get no Awake until the test calls
        // SetActive(true). Leaving active at false lets the caller set fields first.
        g.SetActive(active);
        return g;
    }
    static T Add<T>(GameObject g) where T : Component => g.AddComponent<T>();
    /// <summary>
    /// Reflection writes a private instance field by name. GetField only sees fields of the runtime
    /// type, not private ones declared on a base class. With a misspelled name GetField returns
    /// null and SetValue throws, so the test fails at this call.
    /// </summary>
    static void Set(object o, string field, object value) => o.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(o, value);
    /// <summary>
    /// The collider sits on its own object tagged Blob. Tests pass it as the trigger argument when
    /// the player's body must be the one that enters.
    /// </summary>
    static Collider Blob() => Add<SphereCollider>(new GameObject("Blob") { tag = "Blob" });
    /// <summary>
    /// SendMessage calls the named method on every component of the object. This reaches
    /// OnTriggerEnter-style handlers without any physics contact.
    /// </summary>
    static void Send(Component c, string message, object arg) => c.gameObject.SendMessage(message, arg);
    /// <summary>
    /// Each call builds a new texture and sprite, so two calls give distinct objects. The eyes test
    /// relies on this to tell the closed sprite from the opened one by reference.
    /// </summary>
    static Sprite Pic() => Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
    /// <summary>
    /// GameTest gives each test a fresh data path and cleared statics, so these counts only reflect
    /// steps added during the test.
    /// </summary>
    static int Progress(string id) => UM_GameServiceManager.Instance.GetAchievementProgressInSteps(id);
    static BlobEyes Eyes(GameObject parent)
    {
        // The eyes stay inactive until the pupils, speed and blink flag are set. The high
        // eyesSpeed lets the pupils reach their goal within one frame, which the exact pupil
        // positions checked after a single frame depend on.
        var g = Go("Eyes", parent, false);
        Add<SpriteRenderer>(g);
        var e = Add<BlobEyes>(g);
        // Pupils rest at local x -0.2 and 0.2. The wander check later measures the right pupil's
        // distance from this 0.2 rest point.
        e.m_PupilLeft = Go("L", g, x: -0.2f); e.m_PupilRight = Go("R", g, x: 0.2f);
        e.eyesSpeed = 1000f; e.animationBlink = true;
        g.SetActive(true);
        return e;
    }
    static Camera MainCamera()
    {
        // The MainCamera tag lets Camera.main find it. At z -10 it faces the z = 0 plane where the
        // test objects sit.
        var c = Add<Camera>(new GameObject("Camera") { tag = "MainCamera" });
        c.transform.position = new Vector3(0f, 0f, -10f);
        return c;
    }
    static PictureInfoUI Info(GameObject parent, bool active)
    {
        // The image and both texts are children of the info object. The active flag decides
        // whether the panel starts shown.
        var i = Add<PictureInfoUI>(Go("PictureInfo", parent, active));
        i.pictureSprite = Add<Image>(Go("Picture", i.gameObject));
        i.pictureCaption = Add<Text>(Go("Caption", i.gameObject));
        i.pictureDescription = Add<Text>(Go("Description", i.gameObject));
        return i;
    }

    /// <summary>A bat as its prefab holds it: the detect trigger first, then the body's collider, on the root.</summary>
    static FlyingEnemyBehavior Flyer(out BlobEyes eyes, out Animator anim)
    {
        // The bat spawns at (3, 1.05) with gravity off. The test later expects it to return to
        // exactly this point after the blob leaves.
        var g = Go("Bat", active: false, x: 3f, y: 1.05f);
        g.tag = "FlyingEnemy";
        Add<Rigidbody>(g).useGravity = false;
        // Component order matters here. GetComponent<SphereCollider>() returns this first
        // collider, the radius-4 detection trigger, so the death check reads the trigger while
        // mainCollider is the second sphere.
        var detect = Add<SphereCollider>(g); detect.isTrigger = true; detect.radius = 4f;
        anim = Add<Animator>(Go("Sprite", g));
        eyes = Eyes(g);
        var f = Add<FlyingEnemyBehavior>(g);
        f.mainCollider = Add<SphereCollider>(g);
        // With two allowed hits, the test expects the first two to knock the bat down and a later
        // hit to kill it. The Poof prefab's clone is what the death step looks for.
        f.maxHitCount = 2;
        f.dieParticle = EngineHost.Prefab("Poof").transform;
        g.SetActive(true);
        return f;
    }

    [Fact]
    public void FlyingEnemyChasesBacksOffFallsAndDies()
    {
        var s = new LevelScene();
        // Four steps of one kill achievement are granted before the level opens. The later checks
        // read other achievement ids.
        UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(UltimateMobileSettings.Instance.GetAchievementById("monsterkillerpro"), 4);
        s.Open();
        Run(0.5f);
        var bat = Flyer(out var eyes, out var anim);
        s.Enter(bat);
        Run(0.2f);
        // Entering the detection trigger starts the chase and points the eyes at the blob. In 0.2
        // s the bat moves from x 3 to about 2.
        Assert.True(anim.GetBool("Chasing"));
        Assert.Same(s.blob.transform, eyes.targetObject);
        Assert.InRange(bat.transform.position.x, 1.9f, 2.1f);
        // A hit from the left at x 1 pushes the bat back. After 0.3 s it is expected near x 3.5,
        // past its spawn.
        s.Hit(bat.mainCollider, new Vector3(1f, 1.05f, 0f), Vector3.left);
        Run(0.3f);
        Assert.InRange(bat.transform.position.x, 3.4f, 3.6f);
        s.Exit(bat);
        Run(1f);
        Assert.False(anim.GetBool("Chasing"));
        Assert.Null(eyes.targetObject);
        // One second after the blob leaves, the chase stops, the eyes lose their target and the
        // bat is back at its exact spawn point.
        Assert.Equal(new Vector3(3f, 1.05f, 0f), bat.transform.position);

        var rb = bat.GetComponent<Rigidbody>();
        // Two knock-down hits turn gravity on so the bat falls. After about a second it recovers
        // with gravity off again, and no kill has been counted yet.
        bat.HittedState(Vector3.right);
        bat.HittedState(Vector3.right);
        Assert.True(rb.useGravity);
        Run(1.05f);
        Assert.False(rb.useGravity);
        Assert.Equal(0, Progress("monsterkillerjunior"));
        // This hit comes after recovery and is the kill. The junior kill achievement jumps from 0
        // to 5 steps, Die is set, the layer changes and the detection trigger turns off.
        bat.HittedState(Vector3.right);
        Assert.Equal(5, Progress("monsterkillerjunior"));
        Assert.True(anim.GetBool("Die"));
        Assert.Equal(11, bat.gameObject.layer);
        Assert.False(bat.GetComponent<SphereCollider>().enabled);
        // Landing on the ground destroys the bat. Unity removes destroyed objects only after the
        // frame, so the == null check needs the extra frame, and == null is true for a destroyed
        // Unity object.
        Send(bat, "OnCollisionEnter", new Collision(s.ground));
        EngineHost.Frame();
        Assert.True(bat == null);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Poof(Clone)");
        // The senior kill progress is checked only after the scene change to MainMenu and one
        // frame.
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        EngineHost.Frame();
        Assert.Equal(5, Progress("monsterkillersenior"));
        NoErrors();
    }

    [Fact]
    public void GroundEnemyTurnsEveryMoveTime()
    {
        Make<UpdateManager>();
        var g = Go("Hedgehog", active: false);
        var anim = Add<Animator>(Go("Sprite", g));
        Add<Rigidbody>(g);
        var e = Add<GroundEnemyMovement>(g);
        // With speed 2, half a second of moving left puts the hedgehog at x -1. The center child
        // at local y -0.5 is copied into the Rigidbody's centerOfMass.
        e.moveTime = 1f; e.moveSpeed = 2f; e.centerOfMass = Go("Center", g, y: -0.5f).transform;
        g.SetActive(true);
        Run(0.5f);
        Assert.Equal(-1f, g.transform.position.x, 1);
        Assert.Equal(new Vector3(0f, -0.5f, 0f), g.GetComponent<Rigidbody>().centerOfMass);
        // The trace for moveTime 1 runs like this: left until t = 1 reaching x -2, then right
        // until t = 1.5 back at -1 with SwapRight. Another turn at t = 2 sends it left with
        // SwapLeft.
        Run(1f);
        Assert.True(!e.movingLeft && anim.GetBool("SwapRight"));
        Assert.Equal(-1f, g.transform.position.x, 1);
        Run(1f);
        Assert.True(e.movingLeft && anim.GetBool("SwapLeft"));
        NoErrors();
    }

    [Fact]
    public void BigMamaSpawnsWhileTheBlobStays()
    {
        Make<UpdateManager>();
        var prefab = EngineHost.Prefab("Baby");
        // Babies are counted as scene Rigidbodies, so the prefab gets one. The first count of 1
        // shows the prefab itself isn't found.
        Add<Rigidbody>(prefab);
        var g = Go("BigMama", active: false);
        var rec = Add<TriggerReciever>(Go("Zone", g));
        // sendTransform passes the entering collider on to the listener. With disableObject false
        // the zone stays active, so the same blob can enter again.
        rec.sendTransform = true; rec.disableObject = false;
        var mama = Add<BigMama>(g);
        mama.enemyPrefab = prefab; mama.waveDelay = 2f;
        var anim = Add<Animator>(g);
        var eyes = Eyes(g);
        // BigMama's private references are set by reflection before activation, the way a
        // serialized scene would set them.
        Set(mama, "_reciever", rec); Set(mama, "_animator", anim); Set(mama, "_blobEyes", eyes);
        g.SetActive(true);
        var blob = Blob();
        System.Func<int> babies = () => Object.FindObjectsOfType<Rigidbody>().Length;
        Send(rec, "OnTriggerEnter", blob);
        // The blob entering twice spawns one baby, not two.
        Send(rec, "OnTriggerEnter", blob);
        Assert.Equal(1, babies());
        Assert.True(anim.GetBool("Chasing"));
        Assert.Same(blob.transform, eyes.targetObject);
        // With waveDelay 2, 4.5 s adds waves at about 2 s and 4 s, for three babies in all.
        Run(4.5f);
        Assert.Equal(3, babies());
        // After a disable and enable, a new entry spawns at once, making 4. After the exit,
        // chasing and the eye target clear, and 6 s adds no more babies.
        g.SetActive(false); g.SetActive(true);
        Send(rec, "OnTriggerEnter", blob);
        Assert.Equal(4, babies());
        Send(rec, "OnTriggerExit", blob);
        Assert.False(anim.GetBool("Chasing"));
        Assert.Null(eyes.targetObject);
        Run(6f);
        Assert.Equal(4, babies());
        NoErrors();
    }

    [Fact]
    public void SpiderDropsOnceThenBobs()
    {
        var g = Go("Spider", active: false);
        var rec = Add<TriggerReciever>(Go("Zone"));
        var body = Go("Body", g);
        Add<HingeJoint>(body).connectedAnchor = new Vector3(0f, 4f, 0f);
        var s = Add<SpiderMovement>(g);
        s.trigger = rec; s.middlePoint = Go("Middle", g, y: -3f).transform;
        s.moveDownDuration = 0.8f; s.movingDuration = 1f; s.moveDistance = 0.5f;
        g.SetActive(true);
        // Activation puts the body at local y 2 at once.
        Assert.Equal(2f, body.transform.localPosition.y);
        g.SetActive(false);
        // The blob enters while the spider is inactive. The zone's object is switched on again
        // afterwards because the entry may have turned it off. The body is expected to stay at y
        // 2, so no drop has started.
        Send(rec, "OnTriggerEnter", Blob());
        Run(2f);
        rec.gameObject.SetActive(true); g.SetActive(true);
        Assert.Equal(2f, body.transform.localPosition.y);
        // A non-blob collider leaves the zone active. Only the blob's entry switches the zone off
        // and starts the drop.
        Send(rec, "OnTriggerEnter", Add<BoxCollider>(Go("Rock")));
        Assert.True(rec.gameObject.activeSelf);
        Send(rec, "OnTriggerEnter", Blob());
        Assert.False(rec.gameObject.activeSelf);
        Run(1.85f);
        // The body is expected at y -1 after the drop and at y 0 after the next 1.8 s.
        Assert.Equal(-1f, body.transform.localPosition.y, 2);
        Run(1.8f);
        Assert.Equal(0f, body.transform.localPosition.y, 2);
        rec.gameObject.SetActive(true);
        // A second blob entry doesn't repeat the drop. The body keeps bobbing between about 0.2
        // and 0.3 on two later checks.
        Send(rec, "OnTriggerEnter", Blob());
        Run(1.5f);
        Assert.InRange(body.transform.localPosition.y, 0.2f, 0.3f);
        Run(1f);
        Assert.InRange(body.transform.localPosition.y, 0.2f, 0.3f);
        NoErrors();
    }

    [Fact]
    public void BirdFliesOffWhenTouched()
    {
        Make<UpdateManager>();
        var g = Go("Bird", active: false);
        var anim = Add<Animator>(g);
        var sound = Add<AudioSource>(g);
        sound.clip = LevelScene.Clip("flap");
        var bird = Add<BirdBehavior>(g);
        bird.flySpeed = 2f;
        g.SetActive(true);
        // One frame runs before the touch so the bird's start code has run.
        EngineHost.Frame();
        Send(bird, "OnTriggerEnter", Blob());
        Assert.True(anim.GetBool("FlyAway") && sound.isPlaying);
        Run(1f);
        // At flySpeed 2 the bird rises 2 units in one second. Its sideways drift is only bounded,
        // between 0.9 and 3.1.
        Assert.Equal(2f, g.transform.position.y, 1);
        Assert.InRange(g.transform.position.x, 0.9f, 3.1f);
        Run(2.05f);
        // About three seconds after the touch the bird is destroyed.
        Assert.True(bird == null);
        NoErrors();
    }

    [Fact]
    public void BeeAndButterflyWanderAroundTheirSpawn()
    {
        Make<UpdateManager>();
        // The bee is active from the start at x 5. The butterfly waits inactive at x -5 until its
        // wander settings are set.
        var bee = Add<TestBeeBehavior>(Go("Bee", x: 5f));
        var bg = Go("Butterfly", active: false, x: -5f);
        var wings = Add<Animation>(Go("Wings", bg));
        var fly = Add<ButterflyBehavior>(bg);
        foreach (var w in new[] { bee, fly })
        {
            w.minFlyDuration = 0.3f; w.maxFlyDuration = 0.6f; w.minScale = 0.5f; w.maxScale = 0.8f; w.smoothTime = 0.1f;
        }
        bg.SetActive(true);
        // The wings child starts hidden on activation and is expected to show some time within the
        // next 300 frames.
        Assert.False(wings.gameObject.activeSelf);
        float beeMax = 0f, flyMax = 0f, beeMin = 1f;
        // 300 frames make 5 s. beeMin only counts the second half, so the assert at the end shows
        // the bee comes back nearer than its farthest point instead of drifting outward.
        for (int i = 0; i < 300; i++)
        {
            EngineHost.Frame();
            float d = Vector3.Distance(bee.transform.position, new Vector3(5f, 0f, 0f));
            beeMax = Mathf.Max(beeMax, d);
            if (i > 150) beeMin = Mathf.Min(beeMin, d);
            flyMax = Mathf.Max(flyMax, Vector3.Distance(fly.transform.position, new Vector3(-5f, 0f, 0f)));
        }
        Assert.True(wings.gameObject.activeSelf);
        Assert.InRange(beeMax, beeMin + 0.05f, 1.01f);
        Assert.InRange(flyMax, 0.05f, 1.01f);
        // Abs allows a negative x scale while still requiring the size to stay within 0.5 to 0.8.
        Assert.InRange(Mathf.Abs(bee.transform.localScale.x), 0.5f, 0.8f);
        NoErrors();
    }

    [Theory]
    [InlineData(-11f, -1f, 10.764f)]
    [InlineData(11f, 1f, -10.764f)]
    public void CloudsWrapAtTheScreenEdges(float x, float dir, float wrapped)
    {
        Make<UpdateManager>();
        MainCamera();
        var g = Go("Clouds", active: false, x: x);
        Add<SpriteRenderer>(Go("Cloud", g)).sprite = Pic();
        var c = Add<CloudMovement>(g);
        c.dirX = dir; c.speed = 1f;
        g.SetActive(true);
        EngineHost.Frame();
        // After wrapping, one frame moves the clouds dir / 60 at speed 1. For x -11 moving left
        // that gives 10.764 - 1/60.
        Assert.Equal(wrapped + dir / 60f, g.transform.position.x, 2);
        Run(0.5f);
        // Run(0.5) adds 30 frames, making 31 in all, hence dir * 31 / 60.
        Assert.Equal(wrapped + dir * 31f / 60f, g.transform.position.x, 2);
        NoErrors();
    }

    [Fact]
    public void BlobEyesFollowATargetBlinkAndWander()
    {
        Make<UpdateManager>();
        var eyes = Eyes(Go("Face"));
        eyes.animationBlink = false;
        eyes.closedEyes = Pic(); eyes.openedEyes = Pic();
        eyes.targetObject = Go("Fly", x: 3f).transform;
        var sprite = eyes.GetComponent<SpriteRenderer>();
        EngineHost.Frame();
        // In the first frame the pupils hide and the closed sprite shows. Both pupils are already
        // shifted 0.1 toward the target at x 3, to -0.1 and 0.3.
        Assert.True(!eyes.m_PupilLeft.activeSelf && sprite.sprite == eyes.closedEyes);
        Assert.Equal(new Vector3(-0.1f, 0f, 0f), eyes.m_PupilLeft.transform.localPosition);
        Assert.Equal(new Vector3(0.3f, 0f, 0f), eyes.m_PupilRight.transform.localPosition);
        Run(0.2f);
        Assert.True(eyes.m_PupilLeft.activeSelf && sprite.sprite == eyes.openedEyes);
        eyes.targetObject = null;
        Run(1f);
        // With no target the pupils wander. The right pupil stays between 0.05 and about 0.1 from
        // its 0.2 rest point.
        Assert.InRange(Vector3.Distance(eyes.m_PupilRight.transform.localPosition, new Vector3(0.2f, 0f, 0f)), 0.05f, 0.101f);
        NoErrors();
    }

    [Fact]
    public void QuickCameraTestTurnsObjectsOutsideTheViewOff()
    {
        Make<UpdateManager>();
        var near = Go("Near"); Add<QuickTestObject>(near); Add<SpriteRenderer>(near).sprite = Pic();
        // The far object's renderer is on a child, so the on-screen test must look below the
        // object itself.
        var far = Go("Far", x: 100f); Add<QuickTestObject>(far); Add<SpriteRenderer>(Go("Sprite", far)).sprite = Pic();
        var g = Go("QuickCamera", active: false);
        var q = Add<QuickCameraTest>(g);
        q.camera = MainCamera(); q.frameDelay = 10;
        g.SetActive(true);
        // Activation runs the test at once: the near object is on and the far one at x 100 is off.
        Assert.True(near.activeSelf && !far.activeSelf);
        q.camera.transform.position = new Vector3(100f, 0f, -10f);
        // Run(9/60) runs 9 frames. With frameDelay 10 nothing changes until the 10th frame, when
        // near goes off and far comes on.
        Run(9f / 60f);
        Assert.True(near.activeSelf);
        EngineHost.Frame();
        Assert.True(!near.activeSelf && far.activeSelf);
        NoErrors();
    }

    /// <summary>
    /// zoomTime 2 and zoomFOV 90 give the durations and field-of-view thresholds the zoom tests
    /// check.
    /// </summary>
    static ZoomProperty Zoom(GameObject target) => new ZoomProperty { zoomTarget = target, zoomTime = 2f, zoomSpeed = 1f, zoomFOV = 90 };

    [Fact]
    public void ZoomOnATargetPlaysTheCutSceneThenHandsBack()
    {
        var s = new LevelScene();
        // The HUD animator gets the ShowCutScene state so that SetState below can put it there, as
        // the real HUD would.
        s.hud.AddState("ShowCutScene");
        var zoom = s.Add<CameraZoomTrigger>("Zoom", null, z => { z.hideControls = z.showDarkLines = true; z.zoomDelay = 0.5f; z.zoomProperties = Zoom(Go("Owl", x: 20f, y: 5f)); });
        s.Open();
        s.menu.RotateToRight(true);
        Run(0.5f);
        // Half a second of rotating right turns the world to 30 degrees before the zoom.
        Assert.Equal(30f, s.world.CurAngle);
        s.Enter(zoom);
        Run(0.4f);
        Assert.False(s.menu.IsCutScene);
        // With zoomDelay 0.5 the cut scene hasn't started at 0.4 s but has by 0.55 s. It hides the
        // HUD and switches the trigger off.
        Run(0.15f);
        Assert.True(s.menu.IsCutScene && s.hud.GetBool("HideHUD") && s.hud.GetBool("ShowCutScene"));
        Assert.False(zoom.gameObject.activeSelf);
        s.hud.SetState("ShowCutScene");
        Run(0.55f);
        // Once the HUD sits in ShowCutScene, time slows to 0.1 and the audio mixer moves to the
        // paused snapshot.
        Assert.Equal(0.1f, Time.timeScale, 3);
        Assert.Same(s.paused, s.paused.audioMixer.currentSnapshot);
        Run(1.4f);
        // Partway through, the camera is near the owl at x 20 with a wide view. The cut scene
        // flags are cleared and HideCutScene is set.
        Assert.True(s.camera.transform.position.x > 15f && s.camera.fieldOfView > 85f);
        Assert.False(s.menu.IsCutScene || s.hud.GetBool("HideHUD"));
        Assert.True(s.hud.GetBool("HideCutScene"));
        Run(0.6f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Same(s.unpaused, s.paused.audioMixer.currentSnapshot);
        Run(3f);
        // About three seconds later time and sound are back to normal, the camera has returned
        // with its view narrowed, and the 30-degree world turn has been reset to 0.
        Assert.True(s.camera.transform.position.x < 2f && s.camera.fieldOfView < 62f);
        Assert.Equal(0f, s.world.CurAngle);
        NoErrors();
    }

    [Fact]
    public void ZoomWithoutATargetOnlyWidensTheViewWhileInside()
    {
        var s = new LevelScene();
        var zoom = s.Add<CameraZoomTrigger>("Zoom", null, z => { z.zoomDelay = 0.5f; z.zoomProperties = Zoom(null); z.hideControls = z.showDarkLines = true; });
        s.Open();
        s.Enter(zoom);
        Run(2f);
        Assert.False(s.menu.IsCutScene || s.hud.GetBool("HideHUD"));
        Assert.Equal(1f, Time.timeScale);
        // Without a target there is no cut scene or slow-down and the trigger stays active. Only
        // the field of view widens while the blob is inside, and it narrows again after the exit.
        Assert.True(zoom.gameObject.activeSelf && s.camera.fieldOfView > 85f);
        s.Exit(zoom);
        Run(3f);
        Assert.True(s.camera.fieldOfView < 62f);
        NoErrors();
    }

    [Fact]
    public void MushroomEffectReachesHudCatAndWorld()
    {
        var s = new LevelScene();
        var shroom = s.Add<MushroomBehavior>("Mushroom", null, m => { m.effectDuration = 3f; Go("Cap", m.gameObject); });
        s.Open();
        s.Enter(shroom);
        Assert.True(s.hud.GetBool("MushroomEffect") && s.catAnimator.GetBool("Mushroom"));
        // On entry the collider and the cap child are switched off at once.
        Assert.False(shroom.GetComponent<Collider>().enabled || shroom.transform.GetChild(0).gameObject.activeSelf);
        s.menu.RotateToRight(true);
        Run(0.5f);
        // In the zoom test the same input reached +30 degrees. Under the mushroom effect the angle
        // goes below -10.
        Assert.True(s.world.CurAngle < -10f);
        s.menu.RotateToRight(false);
        // 0.5 + 2.55 s passes the 3 s effectDuration. By then the flags clear and the mushroom
        // object is destroyed.
        Run(2.55f);
        Assert.False(s.hud.GetBool("MushroomEffect") || s.catAnimator.GetBool("Mushroom"));
        Assert.True(shroom == null);
        NoErrors();
    }

    [Fact]
    public void AnimationTriggerPlaysTheCatsStateCalloutAndElement()
    {
        var s = new LevelScene();
        var flower = Add<Animation>(Go("Flower"));
        // A 1 s ping-pong clip lets the test see when the element stops playing.
        flower.clip = new AnimationClip { length = 1f, wrapMode = WrapMode.PingPong };
        var t = s.Add<AnimationTrigger>("Happy", null, a => { a.stateTrigger = CatStateTrigger.HAPPY; a.calloutText = "Flowers!"; a.lvlElement = flower.gameObject; });
        var candy = s.Add<AnimationTrigger>("Candy", null, a => { a.stateTrigger = CatStateTrigger.CANDY; a.sprite = Pic(); a.color = Color.red; });
        s.Open();
        // Entering and leaving the candy trigger, then whistling, must leave the callout's idle
        // image white.
        s.Enter(candy); s.Exit(candy);
        s.cat.Whistling(0);
        Assert.Equal(Color.white, s.callout.idleImage.color);
        s.Enter(t);
        Assert.True(s.catAnimator.GetBool("Happy") && flower.isPlaying);
        // Entry sets Happy, starts the flower clip and shows the callout text.
        Assert.Equal("Flowers!", s.callout.calluotText.text);
        Run(0.5f);
        s.Exit(t);
        Assert.False(s.catAnimator.GetBool("Happy"));
        // Exiting clears Happy and sets Disable on the callout's animator.
        Assert.True(s.callout.canvasGroup.GetComponent<Animator>().GetBool("Disable"));
        Run(1.4f);
        // The flower keeps playing after the exit. It is still playing 1.9 s after entry and
        // stopped by 2.1 s.
        Assert.True(flower.isPlaying);
        Run(0.2f);
        Assert.False(flower.isPlaying);
        NoErrors();
    }

    [Fact]
    public void TerrainFadesCameraShakesWorldSaysHelloAndPathPushes()
    {
        var s = new LevelScene();
        var terrain = Add<MeshRenderer>(Go("Terrain"));
        var shared = new Material((Shader)null);
        // Both slots share one material. renderer.materials returns per-renderer copies, so the
        // fade must leave the shared asset at alpha 1.
        terrain.sharedMaterials = new[] { shared, shared };
        var hide = s.Add<HideZoneTrigger>("HideZone", null, h => { h.mesh = terrain; h.fadeDuration = 1f; });
        var shake = s.Add<CameraAnimationTrigger>("Shake");
        var hello = s.Add<WorldReacts>("Tree");
        var crown = Add<Animator>(Go("Crown", hello.gameObject));
        var exit = s.Add<ExitTrigger>("PathEnd");
        var path = s.Add<JellyBodyFollowPath>("Path", null, p =>
        {
            p.pathPoints = new[] { Go("P0").transform, Go("P1", x: 5f).transform, Go("P2", x: 10f, y: 5f).transform };
            p.exitTrigger = exit; p.duration = 2f; p.forcePower = 100f;
        });
        s.Open();
        // The camera animator and its controller are added after Open, on the scene's own camera.
        var camAnim = Add<Animator>(s.camera.gameObject);
        Add<CameraAnimationController>(s.camera.gameObject);
        s.Enter(hide);
        Run(0.5f);
        // Halfway through the 1 s fade, every slot is at alpha 0.75. About a second after the exit
        // they are back to 1.
        Assert.All(terrain.materials, m => Assert.Equal(0.75f, m.color.a, 2));
        s.Exit(hide);
        Run(1.05f);
        Assert.All(terrain.materials, m => Assert.Equal(1f, m.color.a, 3));
        Assert.Equal(1f, shared.color.a);
        s.Enter(shake);
        Assert.True(camAnim.GetBool("Shaking"));
        s.Exit(shake);
        Assert.False(camAnim.GetBool("Shaking"));
        s.Enter(hello);
        // Entering WorldReacts sends its child animator into the SayHello state.
        Assert.True(crown.GetCurrentAnimatorStateInfo(0).IsName("SayHello"));
        s.Enter(path);
        // The path trigger is entered twice. After about a frame the blob is pushed along +x at a
        // velocity between 5 and 8.
        s.Enter(path);
        Run(0.02f);
        Assert.InRange(s.Velocity.x, 5f, 8f);
        // Leaving through the exit trigger ends the push, so a zeroed velocity stays zero.
        s.Exit(exit);
        s.Velocity = Vector3.zero;
        Run(0.1f);
        Assert.Equal(0f, s.Velocity.x);
        NoErrors();
    }

    DialogManagerUI dialog;
    Animator dialogBox;
    ParticleSystem sparks;
    /// <summary>
    /// Speakers start inactive at an anchored x. The dialog shows or hides them through their
    /// animators.
    /// </summary>
    static GameObject Speaker(string name, GameObject parent, float x = 0f)
    {
        var g = Go(name, parent, false);
        Add<RectTransform>(g).anchoredPosition = new Vector2(x, 0f);
        Add<Animator>(g);
        return g;
    }
    static NPCCallout Npc(GameObject parent, string meet)
    {
        var n = Add<NPCCallout>(Go("Callout", parent));
        // The canvas, parent, canvas group, animator and text chain is what the callout writes
        // into. Alpha starts at 0.
        n.calloutCanvas = Add<RectTransform>(Go("Canvas", n.gameObject, x: 1f));
        n.calloutParent = Add<RectTransform>(Go("Parent", n.calloutCanvas.gameObject));
        n.canvasGroup = Add<CanvasGroup>(n.calloutParent.gameObject);
        n.canvasGroup.alpha = 0f;
        Add<Animator>(n.calloutParent.gameObject);
        n.calluotText = Add<Text>(Go("Text", n.calloutParent.gameObject));
        // One meeting line and one random line make the expected callout text fixed.
        n.meetText = new[] { meet }; n.randomText = new[] { "carrot?" };
        return n;
    }
    /// <summary>
    /// BuildDialog fills the instance fields used by the dialog tests. The cat sits at anchored x
    /// 120 and the sparks carry per-character and per-friend colours.
    /// </summary>
    void BuildDialog()
    {
        var g = Go("Dialog", active: false);
        dialog = Add<DialogManagerUI>(g);
        dialog.textComponent = Add<Text>(Go("Text", g));
        var box = Go("DialogBox", g, false);
        dialogBox = Add<Animator>(box);
        dialog.animatorEventsManager = Add<AnimatorEventsManager>(box);
        dialog.mainCharacters = new[]
        {
            new CharacterInfo { characterType = Ch.DEFAULT_CAT, character = Speaker("Cat", g, 120f) },
            new CharacterInfo { characterType = Ch.SUSHI_CAT, character = Speaker("Sushi", g) }
        };
        dialog.newFriend = Speaker("Friend", g);
        dialog.doorGuardian = Speaker("Guard", g);
        dialog.newCharacterInfo = Info(g, true);
        var p = Go("Sparks", g, false);
        sparks = Add<ParticleSystem>(p);
        Add<MeshRenderer>(p);
        var colors = ScriptableObject.CreateInstance<ParticlesColorSetup>();
        // Only Sushi Cat has a material, named Sushi, so its sparks can be checked by material
        // name.
        colors.characterParticlesColor = new[] { new CharacterParticleColor { characterType = Ch.SUSHI_CAT, particleColor = Color.red, particleMaterial = new Material((Shader)null) { name = "Sushi" } } };
        colors.friendParticlesColor = new[] { new FriendParticleColor { friendType = Fr.RABBIT, particleColor = Color.green } };
        Add<AnimateParticleSystem>(p).particlesColorSetup = colors;
        g.SetActive(true);
    }
    bool Shown(string speaker)
    {
        var t = dialog.transform.Find(speaker);
        // Find matches a direct child by name, so speaker names must be unique under the dialog. A
        // speaker counts as shown only when it is active and HideCharacter is off.
        return t.gameObject.activeSelf && !t.GetComponent<Animator>().GetBool("HideCharacter");
    }
    /// <summary>The next line: the dialog clip's event for the first, the skip button after.</summary>
    void Line(bool skip = true)
    {
        // The first line waits for the dialog clip's text event. Later lines are advanced by the
        // skip button, and 0.3 s lets the text settle.
        if (skip) dialog.SkipButton(); else dialog.animatorEventsManager.AllowAnimatingText();
        Run(0.3f);
    }

    [Fact]
    public void NewFriendOpensItsDialogIsSavedAndAnswersTaps()
    {
        var s = new LevelScene();
        BuildDialog();
        var lines = ScriptableObject.CreateInstance<FriendsExpressions>();
        lines.friendsProperties = new[]
        {
            new FriendProperties { friendType = Fr.BOO, characterExpressions = new[] { "boo" } },
            new FriendProperties { friendType = Fr.RABBIT, characterExpressions = new[] { "hi", "who", "friends" } }
        };
        var rabbit = s.Add<NewFriend>("Rabbit", "Friend", f =>
        {
            f.gameObject.layer = 9;
            Add<Animator>(f.gameObject);
            Add<AudioSource>(f.gameObject);
            f.friendType = Fr.RABBIT; f.friendsExpressions = lines;
            f.friendPictureProperties = new PictureProperties { friendSprite = Pic(), pictureCaption = "Rabbit", pictureDescription = "Hops" };
            f.npcCallout = Npc(f.gameObject, "hello");
            f.randomSounds = new[] { LevelScene.Clip("squeak") };
        }, new Vector3(0f, 1.05f, 0f));
        s.Open();
        // The first meeting shows the meet line, plays SayHello and opens the dialog box. It fills
        // the picture panel with the caption in upper case (Rabbit gives RABBIT), unlocks the
        // rabbit as new, and adds one step to both friend achievements.
        s.Enter(rabbit);
        Assert.Equal("hello", rabbit.npcCallout.calluotText.text);
        Assert.True(rabbit.GetComponent<Animator>().GetBool("SayHello") && dialogBox.gameObject.activeSelf);
        Assert.Same(rabbit.friendPictureProperties.friendSprite, dialog.newCharacterInfo.pictureSprite.sprite);
        Assert.Equal("RABBIT", dialog.newCharacterInfo.pictureCaption.text);
        Assert.Equal("Hops", dialog.newCharacterInfo.pictureDescription.text);
        Assert.True(MyFriendsManager.Instance.IsFriendUnlocked(Fr.RABBIT) && MyFriendsManager.Instance.IsFriendNew(Fr.RABBIT));
        Assert.Equal(1, Progress("friendly"));
        Assert.Equal(1, Progress("tofriendly"));

        Line(false);
        Assert.Equal("hi", dialog.textComponent.text);
        // The rabbit's three lines alternate speakers: cat, friend, cat. The cat's anchored x
        // flips from 120 to -120 while it speaks.
        Assert.True(Shown("Cat") && !Shown("Friend"));
        Assert.Equal(-120f, dialog.transform.Find("Cat").GetComponent<RectTransform>().anchoredPosition.x);
        Line();
        Assert.Equal("who", dialog.textComponent.text);
        Assert.True(Shown("Friend") && !Shown("Cat"));
        Line();
        Assert.True(Shown("Cat") && !Shown("Friend"));
        Line();
        // After the last line both speakers hide, ShowCharacter is set and the sparks take the
        // rabbit's green.
        Assert.False(Shown("Cat") || Shown("Friend"));
        Assert.True(dialogBox.GetBool("ShowCharacter"));
        Assert.Equal(Color.green, sparks.startColor);

        dialogBox.gameObject.SetActive(false);
        s.Exit(rabbit);
        s.Enter(rabbit);
        Assert.False(dialogBox.gameObject.activeSelf);
        // A second meeting opens no dialog and adds no friend step.
        Assert.Equal(1, Progress("tofriendly"));
        rabbit.npcCallout.calluotText.text = "";
        // A tap shows the line 60% of the time.
        for (int i = 0; i < 30 && rabbit.npcCallout.calluotText.text == ""; i++)
        {
            Input.SetTouches(new Touch { position = new Vector2(640f, 360f), phase = TouchPhase.Began });
            EngineHost.Frame();
        }
        Assert.Equal("carrot?", rabbit.npcCallout.calluotText.text);
        Assert.True(rabbit.GetComponent<AudioSource>().isPlaying);
        // A finger resting on the friend answers nothing more.
        rabbit.GetComponent<AudioSource>().Stop();
        // Stationary touches are not new taps, so the stopped sound must stay off.
        for (int i = 0; i < 5; i++)
        {
            Input.SetTouches(new Touch { position = new Vector2(640f, 360f), phase = TouchPhase.Stationary });
            EngineHost.Frame();
        }
        Assert.False(rabbit.GetComponent<AudioSource>().isPlaying);
        NoErrors();
    }

    [Fact]
    public void NewCharacterIsUnlockedOnceAndIntroducedByName()
    {
        var s = new LevelScene();
        BuildDialog();
        NewPlayableCharacter Newcomer(Ch type) => s.Add<NewPlayableCharacter>(type.ToString(), "Friend", c =>
        {
            c.characterExpressions = ScriptableObject.CreateInstance<CharacterExpressions>();
            c.characterExpressions.characterType = type;
            c.characterExpressions.characterExpressions = new[] { "I am ", "nice" };
            c.pictureProperties = new PictureProperties { friendSprite = Pic(), pictureCaption = "Sushi", pictureDescription = "Fishy" };
        });
        var mint = Newcomer(Ch.MINT_CAT);
        var sushi = Newcomer(Ch.SUSHI_CAT);
        s.Open();
        // Mint Cat's newcomer is gone once the level opens, while Sushi Cat's remains to be met.
        Assert.True(mint == null);
        s.Enter(sushi);
        Assert.True(CharacterSelectController.Instance.IsCharacterUnlocked(Ch.SUSHI_CAT) && CharacterSelectController.Instance.IsCharacterNew(Ch.SUSHI_CAT));
        // Meeting Sushi unlocks it as new and turns its box collider off, so it can't be met
        // again.
        Assert.False(sushi.GetComponent<BoxCollider>().enabled);
        Assert.Equal("SUSHI", dialog.newCharacterInfo.pictureCaption.text);
        Line(false);
        Assert.Equal("I am Sushi Cat", dialog.textComponent.text);
        Assert.True(Shown("Sushi") && !Shown("Cat"));
        Line();
        Assert.Equal("nice", dialog.textComponent.text);
        Assert.True(Shown("Cat") && !Shown("Sushi"));
        Line();
        Assert.True(dialogBox.GetBool("ShowCharacter"));
        // At the end the sparks take Sushi's red and its material.
        Assert.Equal(Color.red, sparks.startColor);
        Assert.Equal("Sushi", sparks.GetComponent<Renderer>().sharedMaterial.name);
        NoErrors();
    }

    [Fact]
    public void DoorGuardOpensWithTheNeededCandiesAndTalksOtherwise()
    {
        var s = new LevelScene();
        BuildDialog();
        Animator gate = null;
        var door = s.Add<DoorGuard>("Guard", null, d =>
        {
            gate = d.obstacleAnimator = Add<Animator>(Go("Gate", d.gameObject));
            d.npcCallout = Npc(d.gameObject, "bring candies");
            d.closeDoorExpressions = new[] { "closed" }; d.openDoorExpressions = new[] { "open" };
            d.neededElementsCount = 2;
            // The guard's private trigger reference is pointed at the collider that s.Add gave it.
            Set(d, "_trigger", d.GetComponent<Collider>());
        });
        var candies = new[] { NeededObject.OBJECT_1, NeededObject.OBJETC_2 }.Select(id => s.Add<CandyObject>("Candy", null, c => c.id = id)).ToArray();
        s.Open();
        // SecondCharacter is set to Sushi Cat, and the test expects the guard to speak with the
        // cat hidden.
        dialog.SecondCharacter = Ch.SUSHI_CAT;
        s.Enter(door);
        Assert.True(dialogBox.gameObject.activeSelf);
        Line(false);
        Assert.Equal("closed", dialog.textComponent.text);
        Assert.True(Shown("Guard") && !Shown("Cat"));
        dialogBox.gameObject.SetActive(false);
        // Later entries while the gate is shut open no dialog and only show the callout's meeting
        // line.
        s.Enter(door);
        Assert.False(dialogBox.gameObject.activeSelf);
        Assert.Equal("bring candies", door.npcCallout.calluotText.text);

        // The repeated entry into the first candy adds nothing, so two distinct candies count 2.
        s.Enter(candies[0]); s.Enter(candies[0]); s.Enter(candies[1]);
        Assert.Equal(2, s.stats.NeededElementsCount);
        // With a need of 1, a collected count of 2 still leaves the gate shut. The need is then
        // set back to 2.
        door.neededElementsCount = 1; s.Enter(door);
        Assert.False(gate.GetBool("Activate")); door.neededElementsCount = 2;
        // The second HUD candy slot shows the candy and hides its outline.
        Assert.True(s.menu.candyImages[1].candyObject.activeSelf && !s.menu.candyImages[1].candyOutlineObject.activeSelf);
        s.Enter(door);
        // With 2 of 2 the gate gets Activate and the guard's collider turns off. The open line
        // follows, and the next skip hides the dialog.
        Assert.True(gate.GetBool("Activate") && !door.GetComponent<Collider>().enabled);
        Line(false);
        Assert.Equal("open", dialog.textComponent.text);
        Line();
        Assert.True(dialogBox.GetBool("HideDialog"));
        NoErrors();
    }

    TutorialManager tutorials;
    TutorialUI owlTutorial;
    TutorialSelectControlsUI controlsTutorial;
    TutorialTrigger owlTrigger, controlsTrigger;
    /// <summary>
    /// Every tutorial starts inactive and shares the dialog box's AnimatorEventsManager. That one
    /// text event therefore serves whichever tutorial is showing.
    /// </summary>
    T Tutorial<T>(string name, GameObject box, params string[] lines) where T : TutorialUI
    {
        var t = Add<T>(Go(name, active: false));
        t.textComponent = Add<Text>(Go("Text", t.gameObject));
        t.animatorEventsManager = box.GetComponent<AnimatorEventsManager>();
        t.expressions = lines;
        return t;
    }
    /// <summary>
    /// BuildTutorials fills the tutorial fields. It puts the owl at (0, 1.05), and the tap position
    /// used in the tests is expected to land on it.
    /// </summary>
    void BuildTutorials(LevelScene s)
    {
        var box = Go("TutorialDialog", active: false);
        Add<AnimatorEventsManager>(box);
        Add<AudioSource>(box).clip = LevelScene.Clip("hoot");
        owlTutorial = Tutorial<TutorialUI>("OwlTutorial", box, "tilt", "jump");
        var c = controlsTutorial = Tutorial<TutorialSelectControlsUI>("ControlsTutorial", box, "choose");
        c.buttonsExpressions = new[] { "tap" }; c.tiltExpressions = new[] { "lean" }; c.newSystemExpressions = new[] { "both" };
        c.buttonsGlow = Go("ButtonsGlow", c.gameObject, false);
        c.tiltGlow = Go("TiltGlow", c.gameObject, false);
        c.newSystemGlow = Go("NewGlow", c.gameObject, false);
        var owl = s.Add<TutorialOwl>("Owl", "Friend", o => o.gameObject.layer = 9, new Vector3(0f, 1.05f, 0f));
        controlsTrigger = s.Add<TutorialTrigger>("ControlsTrigger");
        // The owl trigger waits 1 s before the box shows. The manager lists the controls tutorial
        // first, then the owl's.
        owlTrigger = s.Add<TutorialTrigger>("OwlTrigger", null, t => { t.delay = 1f; t.owl = owl; });
        tutorials = s.Add<TutorialManager>("Tutorials", null, m =>
        {
            m.tutorialAnimator = Add<Animator>(box);
            m.tutorInfos.Add(new TutorialInfo { tutorialUI = controlsTutorial, tutorTrigger = controlsTrigger });
            m.tutorInfos.Add(new TutorialInfo { tutorialUI = owlTutorial, tutorTrigger = owlTrigger });
        });
    }

    [Fact]
    public void TutorialShowsOnItsTriggerOrTheOwlAdvancesAndHides()
    {
        var s = new LevelScene();
        BuildTutorials(s);
        s.Open();
        var box = tutorials.tutorialAnimator;
        // With controls already chosen, the controls trigger is off after Open. The next test
        // shows it on when they aren't.
        Assert.False(controlsTrigger.gameObject.activeSelf);
        s.Enter(owlTrigger);
        Assert.True(owlTutorial.gameObject.activeSelf);
        // The owl tutorial turns on at entry, but its box only shows after the 1 s delay: not at
        // 0.95 s, yes at 1.05 s.
        Run(0.95f);
        Assert.False(box.gameObject.activeSelf);
        Run(0.1f);
        Assert.True(box.gameObject.activeSelf);
        box.GetComponent<AnimatorEventsManager>().AllowAnimatingText();
        Run(0.2f);
        Assert.Equal("tilt", owlTutorial.textComponent.text);
        tutorials.SkipButton();
        Run(0.2f);
        Assert.Equal("jump", owlTutorial.textComponent.text);
        tutorials.SkipButton();
        // Skipping past the last line sets HideTutorial and plays the box's sound. About a second
        // later the tutorial is off and its line index is back to -1.
        Assert.True(box.GetBool("HideTutorial") && box.GetComponent<AudioSource>().isPlaying);
        Run(1.05f);
        Assert.False(owlTutorial.gameObject.activeSelf);
        Assert.Equal(-1, owlTutorial.CurrentExpressionIndex);
        box.gameObject.SetActive(false);

        s.Enter(owlTrigger);
        // The trigger doesn't repeat the tutorial. Only a tap on the owl brings it back.
        Assert.False(owlTutorial.gameObject.activeSelf);
        // A finger on a button over the owl presses the button only.
        var ui = UnityEngine.EventSystems.EventSystem.current.fingersOverGameObject;
        // Finger 1 is marked as over a UI object. Its tap on the owl must not open the tutorial,
        // while the same tap by a free finger does.
        ui.Add(1);
        Input.SetTouches(new Touch { fingerId = 1, position = new Vector2(640f, 360f), phase = TouchPhase.Began });
        Run(0.05f);
        Assert.False(owlTutorial.gameObject.activeSelf);
        ui.Clear();
        Input.SetTouches(new Touch { position = new Vector2(640f, 360f), phase = TouchPhase.Began });
        Run(0.05f);
        Assert.True(owlTutorial.gameObject.activeSelf && box.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void ControlsTutorialStaysUntilASchemeIsChosenThenShowsTheHud()
    {
        var s = new LevelScene(controls: false);
        BuildTutorials(s);
        s.Open();
        // Without chosen controls the HUD stays disabled and the controls trigger is on.
        Assert.False(s.hud.enabled);
        Assert.True(controlsTrigger.gameObject.activeSelf);
        s.Enter(controlsTrigger);
        Run(0.05f);
        Assert.True(controlsTutorial.gameObject.activeSelf && tutorials.tutorialAnimator.gameObject.activeSelf);
        tutorials.tutorialAnimator.GetComponent<AnimatorEventsManager>().AllowAnimatingText();
        Run(0.2f);
        // Escape and over a second of time leave the controls tutorial open on its first line,
        // with no scheme chosen.
        Input.PressKey(KeyCode.Escape);
        Run(1.1f);
        Assert.True(controlsTutorial.gameObject.activeSelf);
        Assert.Equal("choose", controlsTutorial.textComponent.text);
        Assert.False(GameSettingsManager.Instance.IsControlsSelected);

        // Choosing buttons sets the input mode, shows its line and lights its glow.
        controlsTutorial.SelectButtons();
        Run(0.2f);
        Assert.Equal("tap", controlsTutorial.textComponent.text);
        Assert.True(GameSettingsManager.Instance.IsButtonsInput && controlsTutorial.buttonsGlow.activeSelf);
        tutorials.SkipButton();
        Run(1.05f);
        Assert.False(controlsTutorial.gameObject.activeSelf);
        // After the tutorial hides, the HUD is enabled with only the buttons input shown.
        Assert.True(s.hud.enabled && s.buttonsInput.activeSelf);
        Assert.False(s.tiltInput.activeSelf || s.newInput.activeSelf);
        NoErrors();
    }

    [Fact]
    public void PhotoSpotShotIsSavedIntoTheFeedOnceAndHidden()
    {
        var s = new LevelScene(2, 3);
        var spot = s.Add<InstagramTrigger>("PhotoSpot", null, t =>
        {
            // isFinishLvl is set with caption Finish. The panel is expected to show it as FINISH.
            t.isFinishLvl = true;
            t.instagramPictureProperties = new PictureProperties { pictureOrFriendName = "spot", pictureCaption = "Finish", pictureDescription = "Made it" };
        });
        s.Open();
        var info = s.instagram.instagramInfo;
        s.Enter(spot);
        Assert.True(s.instagramButton.activeSelf);
        // Taking the shot shows the screenshot HUD and plays its sound. After one frame the PNG
        // exists under the test's data path and the new-shot flag is set.
        s.menu.TakeScreenshot();
        Assert.True(s.hud.GetBool("ShowScreenshot") && s.hudAudio.isPlaying);
        EngineHost.Frame();
        var photo = Path.Combine(dataPath, "level_8.png");
        Assert.True(File.Exists(photo) && GameSettingsManager.Instance.IsAnyNewInstashot);
        Assert.True(info.gameObject.activeSelf);
        // The panel shows the shot at a width of 1280.
        Assert.Equal(1280, info.pictureSprite.sprite.texture.width);
        Assert.Equal("FINISH", info.pictureCaption.text);
        Assert.Equal("Made it", info.pictureDescription.text);
        Assert.Equal(1, Progress("photographerjunior"));
        // A second shot adds a step to the pro photo achievement.
        s.menu.TakeScreenshot();
        EngineHost.Frame();
        Assert.Equal(1, Progress("photographerpro"));

        s.menu.HideInstagramObjects();
        Assert.True(s.hud.GetBool("HideScreenshot"));
        // After HideInstagramObjects, 0.3 s is enough for the panel to close.
        Run(0.3f);
        Assert.False(info.gameObject.activeSelf);
        s.Exit(spot);
        Run(1.1f);
        Assert.False(s.instagramButton.activeSelf);
        File.Delete(photo);
        // After the exit the photo button is gone. A later shot creates no file and opens no
        // panel.
        s.menu.TakeScreenshot();
        Run(0.1f);
        Assert.False(File.Exists(photo) || info.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void FriendsCameraZoomsAndBlursInTurnsUnlessAPictureIsOpen()
    {
        var cam = MainCamera();
        var blur = Add<UnityStandardAssets.ImageEffects.BlurOptimized>(cam.gameObject);
        // Blur starts off at size 0, so both its switching on and its peak size come from the
        // friends camera.
        blur.enabled = false; blur.blurSize = 0f;
        var sound = Add<AudioSource>(cam.gameObject);
        sound.clip = LevelScene.Clip("whoosh");
        var g = Go("Instagram", active: false);
        var info = Add<InstagramAndFriend>(g).instagramInfo = Info(g, true);
        g.SetActive(true);
        Add<CameraFriendsBehavior>(Go("FriendsCamera"));
        // While the info panel is open, 10 s pass with no blur.
        Run(10f);
        Assert.False(blur.enabled);
        info.gameObject.SetActive(false);
        float near = -10f, most = 0f;
        int zooms = 0;
        // 20 s of frames after the panel closes. Each blur switch-on counts as one zoom and must
        // come with the whoosh. The camera's nearest z and the peak blur size are tracked.
        for (int i = 0; i < 60 * 20; i++)
        {
            bool was = blur.enabled;
            EngineHost.Frame();
            if (blur.enabled && !was) { zooms++; Assert.True(sound.isPlaying); }
            near = Mathf.Max(near, cam.transform.position.z);
            most = Mathf.Max(most, blur.blurSize);
        }
        // The test expects 2 to 4 zooms, the camera reaching z -8 (2 units in from -10), and blur
        // peaking near 1.33.
        Assert.InRange(zooms, 2, 4);
        Assert.Equal(-8f, near, 1);
        Assert.Equal(1.33f, most, 1);
        NoErrors();
    }
}
