/*
 * Exercises the prototype level, scene flow, generated platforms, cameras, mesh builders, jelly
 * bodies, music and menu animation by building objects, advancing simulated time and checking what
 * results. Objects come from Make, or from Off when their fields must be set before the components
 * wake. Time moves with Run for spans and EngineHost.Frame for single frames, and Input calls set
 * the axes and keys that the components read. Scene loads are captured through
 * EngineHost.SceneBuilder into a list, so tests can assert which scenes were built and in what
 * order. Eat and Off are shared with the other part of the partial class.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public partial class StoryTerrainMusicTests
{
    /// <summary>
    /// Puts a new Player at (x, y, 0); the tests place it a little above where it comes to rest, so
    /// it settles onto the ground first.
    /// </summary>
    static Player Walker(float x, float y) { var p = Make<Player>(); p.transform.position = new Vector3(x, y, 0); return p; }

    /// <summary>
    /// Builds a box 100 wide and 1 thick, rotated about z by the given degrees; at 0 its top face
    /// is at y 0.5, and at 45 the slope rises toward +x, so a sliding body moves toward -x.
    /// </summary>
    static BoxCollider Ground(float angle)
    {
        var g = Make<BoxCollider>("Ground");
        g.size = new Vector3(100, 1, 10);
        g.transform.rotation = Quaternion.Euler(0, 0, angle);
        return g;
    }

    [Fact]
    public void PlayerWalksAndJumpsOnTheGround()
    {
        Ground(0);
        var p = Walker(0, 1.6f);
        // Gives the player time to fall from 1.6 and come to rest; a resting y of 1.5 puts its
        // position 1 unit above the flat top face at 0.5.
        Run(0.3f);
        Assert.Equal(1.5f, p.transform.position.y, 2);
        Input.SetAxis("Horizontal", 1);
        Run(0.5f);
        // Half a second at full axis must cover 8 to 10.5 units, which is about 16 to 21 units per
        // second.
        Assert.InRange(p.transform.position.x, 8f, 10.5f);
        Input.SetAxis("Horizontal", 0);
        // Jump is held for one short run and then released, so the rise past y 2 comes from a
        // single jump, and the following second brings the player back to rest.
        Input.SetAxis("Jump", 1);
        Run(0.1f);
        Input.SetAxis("Jump", 0);
        Assert.True(p.transform.position.y > 2f);
        Run(1f);
        Assert.Equal(1.5f, p.transform.position.y, 2);
    }

    [Fact]
    public void PlayerSlidesDownSteepGroundWithoutControl()
    {
        Ground(45);
        var p = Walker(0, 3);
        Run(0.3f);
        // Both inputs are set after the player has settled; on a 45° slope neither is meant to
        // help, so x still drops by 1 to 4 units in half a second.
        Input.SetAxis("Horizontal", 1);
        Input.SetAxis("Jump", 1);
        float x = p.transform.position.x;
        Run(0.5f);
        var pos = p.transform.position;
        Assert.InRange(pos.x, x - 4f, x - 1f);
        // The slope's top face is the line y = x + √2/2 (the 0.5 half-thickness divided by cos
        // 45°), and the 1-unit vertical offset seen on flat ground gives y = x + √2/2 + 1, so the
        // player stays on the surface while it slides instead of jumping.
        Assert.Equal(pos.x + Mathf.Sqrt(2) / 2 + 1, pos.y, 1);
    }

    /// <summary>
    /// Sets a two-scene build list, sends every scene build to the given list and loads the
    /// starting scene; the list is cleared only after the frame, so the starting load is dropped
    /// and later asserts see only the loads the tested component causes.
    /// </summary>
    static void Scenes(List<string> built, string first)
    {
        // Index 0 is Menu, so "first scene" in the test names below means Menu.
        EngineHost.Scenes = new[] { "Menu", "Proto" };
        EngineHost.SceneBuilder = built.Add;
        UnityEngine.SceneManagement.SceneManager.LoadScene(first);
        EngineHost.Frame();
        built.Clear();
    }

    [Fact]
    public void GoalShowsWinAndOkLoadsFirstScene()
    {
        var built = new List<string>();
        Scenes(built, "Proto");
        var win = Make<Win>();
        win.Player = Make<Player>();
        // Any collider entering the win trigger counts, and the player component is disabled at
        // once, before any frame runs.
        win.gameObject.SendMessage("OnTriggerEnter", Make<SphereCollider>());
        Assert.False(win.Player.enabled);
        // The Ok button must be drawn for the click to land; only Menu is then built, so the win
        // screen loads the first scene instead of reloading Proto.
        GUILayout.Click("Ok");
        EngineHost.Frame();
        Assert.Equal(new[] { "Menu" }, built);
    }

    [Fact]
    public void FailReloadsTheLevelAndEscapeGoesToFirstScene()
    {
        var built = new List<string>();
        Scenes(built, "Proto");
        // Hitting a fail trigger reloads the active scene, so Proto is built again.
        Make<Fail>().gameObject.SendMessage("OnTriggerEnter", Make<SphereCollider>());
        EngineHost.Frame();
        Assert.Equal(new[] { "Proto" }, built);
        // The controller gets a frame to start before Escape is pressed, and the Escape frame
        // appends Menu after the earlier reload.
        Make<SceneController>();
        EngineHost.Frame();
        Input.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.Equal(new[] { "Proto", "Menu" }, built);
    }

    [Fact]
    public void PlatformsAreLaidOutInStepsAboveTheFloor()
    {
        var prefab = EngineHost.Prefab("Platform");
        // Kept inactive so that the prefab, count and height limits are in place before the
        // controller creates its children on activation.
        var g = Off("Platforms");
        var pc = g.AddComponent<PlatformController>();
        pc.PlatformPrefab = prefab;
        pc.CountOfPlatroforms = 6;
        pc.HighVariation = 50;
        // MinHight is the floor checked below: no platform after the first may sit under local y
        // -1.
        pc.MinHight = -1;
        g.SetActive(true);
        EngineHost.Frame();
        Assert.Equal(6, g.transform.childCount);
        // The first platform anchors the chain at the local origin; each later one lies strictly
        // to the right of the previous one and at most 5 units from it, with 0.0001 allowed for
        // rounding.
        Assert.Equal(Vector3.zero, g.transform.GetChild(0).localPosition);
        for (int i = 1; i < 6; i++)
        {
            Vector3 a = g.transform.GetChild(i - 1).localPosition, b = g.transform.GetChild(i).localPosition;
            Assert.True(b.x > a.x);
            Assert.True(b.y >= -1f);
            Assert.True((b - a).magnitude <= 5.0001f);
        }
    }

    [Fact]
    public void CameraFollowsItsTargetOrSwitchesOff()
    {
        // The target sits at (5, 10); after one 0.1 s frame the camera's x equals the target's 5
        // while its y is 1.5, not 10.
        var target = Make<Transform>("Target");
        target.position = new Vector3(5, 10, 0);
        var cam = Off("Cam");
        cam.AddComponent<Camera>();
        var cc = cam.AddComponent<CameraController>();
        cc.Target = target;
        cam.SetActive(true);
        EngineHost.Frame(0.1f);
        Assert.Equal(5f, cam.transform.position.x);
        Assert.Equal(1.5f, cam.transform.position.y, 3);
        Assert.Equal(TransparencySortMode.Orthographic, cam.GetComponent<Camera>().transparencySortMode);
        // A controller with no Target must switch itself off within one frame and write nothing to
        // the log.
        var lost = Make<Camera>().gameObject.AddComponent<CameraController>();
        EngineHost.Frame();
        Assert.False(lost.enabled);
        Assert.Empty(EngineHost.Log);
    }

    /// <summary>
    /// A unit square in x/y made of two triangles, both wound clockwise by the signed-area rule of
    /// Cross; for example (0,0), (0,1), (1,1) gives -1.
    /// </summary>
    static Mesh Quad()
    {
        var m = new Mesh { vertices = new[] { new Vector3(0, 0), new Vector3(0, 1), new Vector3(1, 1), new Vector3(1, 0) } };
        m.triangles = new[] { 0, 1, 2, 2, 3, 0 };
        return m;
    }

    [Fact]
    public void ExampleClassCombinesChildMeshesInWorldPlace()
    {
        // Parts are added under an inactive parent, so the combine runs once, on activation, with
        // both children present.
        var g = Off("Combined");
        g.AddComponent<ExampleClass>();
        for (int i = 0; i < 2; i++)
        {
            var part = Make<MeshFilter>("Part", g.transform);
            part.sharedMesh = Quad();
            part.transform.localPosition = new Vector3(3 * i, 0, 0);
        }
        g.transform.position = new Vector3(0, 2, 0);
        g.SetActive(true);
        EngineHost.Frame();
        var mesh = g.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(8, mesh.vertices.Length);
        Assert.Equal(12, mesh.triangles.Length);
        // Part 1's corner (1,1,0), moved by its local x of 3 and the parent's y of 2, gives
        // (4,3,0), which shows that vertices are combined in world space.
        Assert.Contains(new Vector3(4, 3, 0), mesh.vertices);
        Assert.True(g.activeSelf);
        // Skip(1) leaves out the parent's own MeshFilter, which GetComponentsInChildren returns
        // first; every child part must be deactivated while the parent stays active.
        Assert.All(g.GetComponentsInChildren<MeshFilter>(true).Skip(1), f => Assert.False(f.gameObject.activeSelf));
    }

    [Fact]
    public void SpriteBecomesMeshAndRockRolls()
    {
        var g = Off("Sprite");
        var t = g.AddComponent<TestACtivate>();
        // 64×32 pixels at 32 pixels per unit makes 2×1 units; with a centre pivot the corners are
        // at ±1, ±0.5, so vertex 2 is (1, 0.5, 0).
        t.sprite = Sprite.Create(new Texture2D(64, 32), new Rect(0, 0, 64, 32), new Vector2(0.5f, 0.5f), 32);
        g.SetActive(true);
        // No frame runs after SetActive, so the mesh must already exist as soon as the object
        // activates.
        var mesh = g.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(new Vector3(1, 0.5f, 0), mesh.vertices[2]);
        Assert.Equal(t.sprite.uv, mesh.uv);
        Assert.Equal(new[] { 0, 1, 2, 2, 3, 0 }, mesh.triangles);

        var rock = Make<RollingRock>();
        var body = rock.gameObject.AddComponent<Rigidbody>();
        rock.rollTorque = 5;
        Run(0.5f);
        // The expected spin about z is proportional to rollTorque and to Time.fixedDeltaTime.
        Assert.Equal(30 * 5 * Time.fixedDeltaTime, body.angularVelocity.z, 3);
    }

    [Fact]
    public void JellyCameraFollowsAndBridgePinsItsMiddleRow()
    {
        var jelly = Make<UnityJellySprite>();
        jelly.m_Style = JellySprite.PhysicsStyle.Grid;
        jelly.m_GridRows = 3;
        // The bridge is added to a grid-style sprite of three rows; pinned points are recognised
        // by their kinematic 3D bodies.
        jelly.gameObject.AddComponent<JellyBridge>();
        var cam = Make<JellyCameraFollow>();
        cam.transform.position = new Vector3(0, 0, -10);
        cam.m_FollowSprite = jelly;
        jelly.transform.position = new Vector3(4, 2, 0);
        EngineHost.Frame();
        Assert.True(new Vector3(3.625f, 2 - 1 / 3f, -10) == cam.transform.position);
        // Collects the index of each reference point whose body is kinematic; only indexes 4 to 7
        // may be pinned.
        var pinned = jelly.ReferencePoints.Select((p, i) => p.Body3D.isKinematic ? i : -1).Where(i => i >= 0);
        Assert.Equal(new[] { 4, 5, 6, 7 }, pinned);

        // A sprite left on its default style is not a grid, so the bridge logs its error exactly
        // once over the run and pins no point.
        var round = Make<UnityJellySprite>();
        round.gameObject.AddComponent<JellyBridge>();
        Run(0.1f);
        Assert.Single(EngineHost.Log, l => l.Contains("JellyBridges can only be used on JellySprites using a Grid"));
        Assert.DoesNotContain(round.ReferencePoints, p => p.Body3D.isKinematic);
    }

    /// <summary>
    /// A mono clip at 44100 samples per second, so a 100 s clip holds 4,410,000 samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

    [Fact]
    public void MusicSwitchesToMushroomResumesMainAndFadesAfterLevelEnd()
    {
        var g = Off("Music");
        var src = g.AddComponent<AudioSource>();
        var main = src.clip = Clip("main", 100);
        var music = g.AddComponent<MainMusicController>();
        music.mushroomMusic = Clip("mushroom", 30);
        // Main plays for 2 s before the first mushroom, which sets the position the main clip must
        // later resume from.
        g.SetActive(true);
        src.Play();
        Run(2f);
        var mushroom = Make<MushroomBehavior>();
        mushroom.gameObject.AddComponent<SphereCollider>();
        mushroom.effectDuration = 1;
        // Eating switches to the mushroom clip, starting within 100 samples of its beginning.
        Eat(mushroom);
        Assert.Same(music.mushroomMusic, src.clip);
        Assert.True(src.isPlaying);
        Assert.InRange(src.timeSamples, 0, 100);
        Run(0.5f);
        var again = Make<MushroomBehavior>(); // eaten while the first one works
        again.gameObject.AddComponent<SphereCollider>();
        again.effectDuration = 0.5f;
        Eat(again);
        // By now both effects have run out; main must come back at its paused point, 2 to 2.1 s
        // in, that is 88,200 to 92,610 samples, and not from the start.
        Run(0.52f);
        Assert.Same(main, src.clip);
        Assert.True(src.isPlaying);
        Assert.InRange(src.timeSamples, 44100 * 2, 44100 * 2.1f);

        // The level-end object carries an audio source, an animation and a box collider alongside
        // the trigger; after it fires, the music stays at full volume for 2.9 s and is silent by
        // 4.1 s.
        Eat(new GameObject("LevelEnd", typeof(AudioSource), typeof(Animation), typeof(BoxCollider)).AddComponent<LevelEndTrigger>());
        Run(2.9f);
        Assert.Equal(1f, src.volume);
        Run(1.2f);
        Assert.Equal(0f, src.volume);
    }

    [Fact]
    public void AudioManagerSetsMixerFromSettings()
    {
        // Settings are written before the manager exists, so after one frame the manager has
        // copied them into the mixer's Music and SFX parameters.
        GameSettingsManager.Instance.SetMusicVolume(-10);
        GameSettingsManager.Instance.SetSFXVolume(-5);
        var am = Make<AudioManager>();
        am.mixer = new UnityEngine.Audio.AudioMixer();
        EngineHost.Frame();
        float music = 0, sfx = 0;
        Assert.True(am.mixer.GetFloat("Music", out music) && am.mixer.GetFloat("SFX", out sfx));
        Assert.Equal(-10f, music);
        Assert.Equal(-5f, sfx);
    }

    [Fact]
    public void RandomSoundPlaysNowAndThenAndPlaySoundPlaysItsClip()
    {
        // Seeding twice with 7 makes RandomSound draw the same numbers as the test did, in the
        // same order: first is the first start time, and the second start comes 21 s plus a second
        // draw after it.
        UnityEngine.Random.InitState(7);
        float first = UnityEngine.Random.Range(5f, 10), second = first + 21 + UnityEngine.Random.Range(5f, 10);
        UnityEngine.Random.InitState(7);
        var rs = Make<RandomSound>();
        var src = rs.gameObject.AddComponent<AudioSource>();
        rs.punchSound = Clip("punch", 20);
        var starts = new List<float>();
        // Steps through 0.05 s frames until 45 s and records each time isPlaying turns from false
        // to true; the upper tolerances allow for a start landing on a frame boundary.
        for (bool was = false; Time.time < 45f; EngineHost.Frame(0.05f))
        {
            if (src.isPlaying && !was) starts.Add(Time.time);
            was = src.isPlaying;
        }
        Assert.Same(rs.punchSound, src.clip);
        Assert.Equal(2, starts.Count);
        Assert.InRange(starts[0], first, first + 0.11f);
        Assert.InRange(starts[1], second, second + 0.16f);

        var ps = Make<PlaySound>();
        ps.audioSource = src;
        ps.audioClip = Clip("meow", 1);
        // playClip must assign the clip and start it at once, with no frame in between.
        ps.playClip();
        Assert.Same(ps.audioClip, src.clip);
        Assert.True(src.isPlaying);
    }

    [Fact]
    public void MenuCatPicksRandomAnimationsAndBlinksOutsideNoBlinkingStates()
    {
        var animator = Make<Animator>();
        // Sleep carries the NoBlinking tag; the cat behaviour sits on Idle, and the blinking
        // behaviour is added without naming a state.
        animator.AddState("Idle");
        animator.AddState("Sleep", "NoBlinking");
        animator.AddBehaviour<MainMenuCat>("Idle");
        animator.AddBehaviour<BlinkingBehavior>();
        // Before 0.9 s neither a random animation nor a blink has been chosen; by 4.1 s RandomAnim
        // is 0 or 1 and a blink has fired.
        Run(0.9f);
        Assert.Equal(-1, animator.GetInteger("RandomAnim"));
        Assert.False(animator.GetBool("Blinking"));
        Run(3.2f);
        Assert.InRange(animator.GetInteger("RandomAnim"), 0, 1);
        Assert.True(animator.GetBool("Blinking"));

        // The blink is reset before entering Sleep so the four seconds there show no new blink;
        // returning to Idle clears RandomAnim to -1 at once, and blinking resumes within 3.1 s.
        animator.ResetTrigger("Blinking");
        animator.SetState("Sleep");
        Run(4f);
        Assert.False(animator.GetBool("Blinking"));
        animator.SetState("Idle");
        Assert.Equal(-1, animator.GetInteger("RandomAnim"));
        Run(3.1f);
        Assert.True(animator.GetBool("Blinking"));
    }

    [Fact]
    public void AnimatorEnablerStartsAnimatorsAfterRandomDelays()
    {
        var g = Off("Menu");
        var en = g.AddComponent<AnimatorEnabler>();
        en.waitForAnimation = 1;
        // Three Animators and a legacy Animation sit under the inactive parent; with
        // waitForAnimation 1 all of them start disabled on activation and stay disabled for at
        // least 0.25 s.
        var animators = Enumerable.Range(0, 3).Select(i => Make<Animator>("Anim", g.transform)).ToArray();
        var legacy = Make<Animation>("Legacy", g.transform);
        g.SetActive(true);
        Assert.All(animators, a => Assert.False(a.enabled));
        Assert.False(legacy.enabled);
        Run(0.25f);
        Assert.All(animators, a => Assert.False(a.enabled));
        // One animator is destroyed while still waiting; the others must still be enabled by 1.05
        // s, and the destroyed one must produce no log entry.
        UnityEngine.Object.Destroy(animators[2].gameObject);
        Run(0.8f);
        Assert.True(animators[0].enabled && animators[1].enabled && legacy.enabled);
        Assert.Empty(EngineHost.Log);
    }

    [Fact]
    public void BackgroundAndMushroomEffectChangeTheirColours()
    {
        var bg = Make<AnimatedBackground>();
        var images = Make<AnimatedImageUI>();
        // Three images and two colours: image 0 takes the first colour and both later images take
        // the last one, while the particles take the first colour.
        images.images = new[] { Make<Image>(), Make<Image>(), Make<Image>() };
        bg.backgroundImages = new[] { images };
        var particles = Make<AnimateParticles>();
        particles.gameObject.AddComponent<ParticleSystem>();
        bg.particleSystems = new[] { particles };
        bg.mainMenuColors = new ColorInfo { colors = new[] { Color.red, Color.blue } };
        bg.chaptersColorsInfo = new List<ChapterColorInfo>
        {
            new ChapterColorInfo { chapterID = ChapterID.CHAPTER_1, colorInfo = new ColorInfo { colors = new[] { Color.black, Color.black } } },
            new ChapterColorInfo { chapterID = ChapterID.CHAPTER_2, colorInfo = new ColorInfo { colors = new[] { Color.green, Color.white } } },
        };
        bg.MainMenuColor();
        Run(0.6f);
        Assert.Equal(new[] { Color.red, Color.blue, Color.blue }, images.images.Select(i => i.color));
        Assert.Equal(Color.red, particles.GetComponent<ParticleSystem>().startColor);
        // ChapterColor looks up the CHAPTER_2 entry in the list, not the first entry.
        bg.ChapterColor(ChapterID.CHAPTER_2);
        Run(0.6f);
        Assert.Equal(new[] { Color.green, Color.white, Color.white }, images.images.Select(i => i.color));
        // The loading panel colour switches the particle objects off.
        bg.LoadingPanelColor();
        Assert.False(particles.gameObject.activeSelf);

        var g = Off("Mushroom");
        var fx = g.AddComponent<MushroomEffectUI>();
        fx.leftImage = Make<Image>();
        fx.rightImage = Make<Image>();
        fx.colors = new[] { Color.red, Color.blue };
        fx.duration = 1;
        g.SetActive(true);
        // Each 1 s cycle is checked 0.02 s before it ends, when both images share a colour within
        // 0.01 of one of the two, measured on red plus blue.
        for (int cycle = 0; cycle < 4; cycle++)
        {
            Run(0.98f);
            Assert.Equal(fx.leftImage.color, fx.rightImage.color);
            Assert.Contains(fx.colors, c => Mathf.Abs(c.r - fx.leftImage.color.r) + Mathf.Abs(c.b - fx.leftImage.color.b) < 0.01f);
            Run(0.02f);
        }
        // After disabling and re-enabling, exactly one tween is left on the left image
        // (DOTween.Kill returns the number of tweens it stopped), so re-enabling does not stack
        // tweens.
        g.SetActive(false);
        g.SetActive(true);
        Assert.Equal(1, DG.Tweening.DOTween.Kill(fx.leftImage));
    }
}
