/*
 * Plays level scenarios on a fresh LevelScene per test. Each test adds level objects, opens the
 * scene, then drives it with trigger and collision messages, HUD state changes, input, and time
 * from the inherited Run and EngineHost.Frame. It then checks HUD texts, statistics, saved
 * progress, achievement steps and the active scene. Results travel through shared singletons such
 * as LevelsController, ChaptersController, GameSettingsManager and UM_GameServiceManager, so most
 * asserts read those singletons back after an event. Each expected time or count follows from the
 * seconds passed to Run and the messages sent before it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>
    /// Steps recorded so far for the achievement with this id.
    /// </summary>
    static int Progress(string id) => UM_GameServiceManager.Instance.GetAchievementProgressInSteps(id);
    static MissionInfo M(MissionType type, int value) => LevelScene.Mission(type, value);
    /// <summary>
    /// Reads the label on the counter's object, that is the number on screen at that moment.
    /// </summary>
    static string Shown(ResultCounterUI counter) => counter.GetComponent<UnityEngine.UI.Text>().text;
    /// <summary>
    /// activeSelf, not activeInHierarchy, so a child reads true even under a hidden panel.
    /// </summary>
    static bool[] Active(params Component[] l) => l.Select(c => c.gameObject.activeSelf).ToArray();
    static bool[] Active(params GameObject[] l) => l.Select(g => g.activeSelf).ToArray();
    /// <summary>
    /// FindObjectsOfType returns only active objects, matched here by exact name such as
    /// "LostHinkali(Clone)".
    /// </summary>
    static int Count(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

    [Fact]
    public void BlobAtTheEndFinishesTheLevelOnce()
    {
        // One dumpling, no bugs and a 125 s run complete the first and third missions and leave
        // the second undone, which the asserts below turn into two stars.
        var s = new LevelScene(1, 1, true, M(MissionType.COLLECT_HINKALI, 1), M(MissionType.COLLECT_BUGS, 1), M(MissionType.FINISH_UNDER, 3));
        var end = s.AddEnd();
        var dumpling = s.Add<BoxCollider>("Hinkali", "Hinkali");
        s.Open();
        s.Enter(dumpling);
        // 125 s shows as "02:05": 2 minutes, 5 seconds.
        Run(125, 0.5f);
        Assert.Equal("02:05", s.timer.text);
        s.Enter(end);
        // The end trigger is entered twice; the stars, score and achievement steps below show that
        // only one completion was recorded.
        s.Enter(end);
        Assert.True(s.menu.IsLevelCompleted);
        Assert.Equal(new[] { MissionType.COLLECT_HINKALI, MissionType.FINISH_UNDER }, s.stats.CompletedMissions);
        var levels = LevelsController.Instance;
        Assert.Equal(2, levels.GetStarsOfLevel(1, 1));
        Assert.Equal(125, levels.GetJourneyDuration(1, 1));
        // Finishing 1.1 unlocks 1.2 but not 1.3.
        Assert.True(levels.IsLevelUnlocked(1, 2));
        Assert.False(levels.IsLevelUnlocked(1, 3));
        Assert.Equal(2, GameSettingsManager.Instance.TotalStars);
        Assert.Equal(125, UM_GameServiceManager.Scores["Level1.1"]);
        Assert.Equal(1, Progress("newcomer"));
        Assert.Equal(1, Progress("speedycat"));
        Assert.Equal(0, Progress("hungergames"));
        Assert.Equal(0, Progress("dejavu"));
        // The completion flag turns on between 4.9 s and 5.1 s after the end was reached.
        Run(4.9f);
        Assert.False(s.hud.GetBool("ShowLvlComplete"));
        Run(0.2f);
        Assert.True(s.hud.GetBool("ShowLvlComplete"));
        s.Go("LvlComplete");
        // One second lets the 0.5 s counters reach their values.
        Run(1);
        Assert.Equal("1", Shown(s.complete.hinkaliCount));
        Assert.Equal("0", Shown(s.complete.bugsCount));
        Assert.Equal("02:05", s.complete.journeyDuration.text);
        Assert.Equal("02:05", s.complete.bestJourneyDuration.text);
        Assert.Equal(new[] { "Collect 1 dumplings", "Catch 1 bugs", "Finish in under 3 minutes" }, s.complete.missionsText.Select(t => t.text));
        Assert.Equal(new[] { true, false, true }, Active(s.complete.missionsCompletedStatus));
        // Two stars show the first two star objects and hide the third.
        Assert.Equal(new[] { true, true, false }, Active(s.stars));
        NoErrors();
    }

    [Fact]
    public void CollectingUpdatesTheHudAndMissions()
    {
        var s = new LevelScene(1, 1, true, M(MissionType.COLLECT_HINKALI, 2), M(MissionType.COLLECT_BUGS, 1));
        var d1 = s.Add<BoxCollider>("Hinkali1", "Hinkali");
        var d2 = s.Add<BoxCollider>("Hinkali2", "Hinkali");
        var bug = s.Add<LevelBugMove>("Bug");
        var candy = s.Add<CandyObject>("Candy", null, c => c.id = NeededObject.OBJETC_2);
        var enemy = s.Add<BoxCollider>("Enemy", "Enemy");
        // Opened without leaving StartPanel, so after 2 s the timer is still blank; it starts only
        // once the HUD state is entered.
        s.Open(false);
        Run(2);
        Assert.Equal("", s.timer.text);
        s.hud.SetState("HUD");
        // 2.1 s reads "00:02", so the timer shows whole elapsed seconds.
        Run(2.1f);
        Assert.Equal("00:02", s.timer.text);
        s.Enter(d1);
        Assert.Equal("1", s.hinkali.text);
        Assert.False(s.missionPopup.activeSelf);
        // The second dumpling meets "Collect 2", so the popup appears with that mission's text.
        s.Enter(d2);
        Assert.Equal("2", s.hinkali.text);
        Assert.True(s.missionPopup.activeSelf);
        Assert.Equal("Collect 2 dumplings", s.missionText.text);
        // The completion sound is checked only after a frame has passed.
        EngineHost.Frame();
        Assert.True(s.hudAudio.isPlaying);
        Run(2.1f);
        Assert.False(s.missionPopup.activeSelf);
        s.Enter(bug);
        Run(0.5f);
        // Unity's bool conversion is false for a destroyed object, so the bug must be gone within
        // 0.5 s.
        Assert.False(bug);
        Assert.Equal("1", s.bugs.text);
        Assert.True(s.missionPopup.activeSelf);
        Assert.Equal("Catch 1 bugs", s.missionText.text);
        s.Enter(candy);
        // OBJETC_2 maps to images[1], whose candy shows while its outline hides; slot 0 keeps its
        // starting state.
        Assert.Equal(1, s.stats.NeededElementsCount);
        var images = s.menu.candyImages;
        Assert.Equal(new[] { false, true, true, false }, Active(images[0].candyObject, images[1].candyObject, images[0].candyOutlineObject, images[1].candyOutlineObject));
        // A hit with 2 dumplings drops the count to 1, so "Collect 2 dumplings" is no longer
        // complete and only the bug mission remains.
        s.Hit(enemy.GetComponent<Collider>(), Vector3.zero, Vector3.up);
        Assert.Equal("1", s.hinkali.text);
        Assert.Equal(new[] { MissionType.COLLECT_BUGS }, s.stats.CompletedMissions);
        s.menu.EnablePauseMenu();
        s.Go("ShowPause", "Pause");
        Run(1);
        Assert.Equal("1", Shown(s.pause.hinkaliCount));
        Assert.Equal("1", Shown(s.pause.bugsCount));
        // Hiding and showing the counter again must replay it to the same value.
        s.pause.bugsCount.gameObject.SetActive(false);
        s.pause.bugsCount.gameObject.SetActive(true);
        Run(1);
        Assert.Equal("1", Shown(s.pause.bugsCount));
        // With two missions, the third text is empty and its mark stays hidden.
        Assert.Equal(new[] { "Collect 2 dumplings", "Catch 1 bugs", "" }, s.pause.missionsText.Select(t => t.text));
        Assert.Equal(new[] { false, true, false }, Active(s.pause.missionsCompletedStatus));
    }

    [Theory]
    [InlineData("HUD", "ShowPause")]
    [InlineData("Pause", "HidePause")]
    [InlineData("Options", "HideOptions")]
    [InlineData("Instagram", "HideScreenshot")]
    [InlineData("LvlComplete", null)]
    public void EscapeActsOnTheScreenShown(string screen, string trigger)
    {
        var s = new LevelScene();
        var end = s.AddEnd();
        s.Open();
        // The completion screen is reached the way a player reaches it: the end trigger, then the
        // 5.1 s before ShowLvlComplete.
        if (screen == "LvlComplete") { s.Enter(end); Run(5.1f); }
        if (screen == "Pause" || screen == "Options") s.Go("ShowPause", "Pause");
        if (screen != "HUD") s.Go(screen);
        // Shown on every row, so the last check proves that only HideScreenshot hides it.
        s.pictureInfo.gameObject.SetActive(true);
        Input.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        foreach (var t in new[] { "ShowPause", "HidePause", "HideOptions", "HideScreenshot" }) Assert.Equal(t == trigger, s.hud.GetBool(t));
        // The mixer is switched only by ShowPause (paused) and HidePause (unpaused); on the other
        // rows it keeps no current snapshot.
        Assert.Equal(trigger == "ShowPause" ? s.paused : trigger == "HidePause" ? s.unpaused : null, s.audio.mixer.currentSnapshot);
        // 0.6 s is longer than the loading screen's 0.5 s wait, so a scene change has taken
        // effect.
        Run(0.6f);
        Assert.Equal(trigger != "HideScreenshot", s.pictureInfo.gameObject.activeSelf);
        Assert.Equal(trigger == null ? "MainMenu" : "Level1.1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PausingStopsTimeAndSwitchesTheSound()
    {
        var s = new LevelScene().Open();
        var seen = new List<bool>();
        // Records each OnPaused value in order; the pause, the second pause call and the menu
        // close together yield true, false, false.
        GameMenuBehaviour.OnPaused += seen.Add;
        EngineHost.ApplicationPause(true);
        Assert.True(s.hud.GetBool("ShowPause"));
        Assert.Same(s.paused, s.audio.mixer.currentSnapshot);
        s.Go("ShowPause", "Pause");
        Assert.True(s.menu.Paused);
        Assert.Equal(0f, Time.timeScale);
        // With timeScale 0, three seconds add nothing and the timer stays blank.
        Run(3);
        Assert.Equal("", s.timer.text);
        EngineHost.ApplicationPause(true);
        s.menu.DisablePauseMenu();
        Assert.Same(s.unpaused, s.audio.mixer.currentSnapshot);
        s.Go("HidePause", "HUD");
        Assert.False(s.menu.Paused);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(new[] { true, false, false }, seen);
        // After the pause ends, 1.1 s reads "00:01", so the 3 s spent paused did not count.
        Run(1.1f);
        Assert.Equal("00:01", s.timer.text);
    }

    [Theory]
    [InlineData("Restart", 1, "Level1.5")]
    [InlineData("Back", 5, null)]
    [InlineData("BackSeen", 5, "MainMenu")]
    public void LeavingLoadsTheRightScene(string button, int chapter, string scene)
    {
        var s = new LevelScene(chapter, 5).Open();
        if (button == "BackSeen") GameSettingsManager.Instance.SetLastStoryIsShown();
        bool ended = false;
        GameMenuBehaviour.OnGameEnd += () => ended = true;
        if (button == "Restart") s.menu.RestartLevel();
        else s.menu.BackToMainMenu();
        Run(1);
        Assert.Equal(scene == null, ended);
        Assert.Equal(scene ?? "Level5.5", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// DeltaAngle maps eulerAngles.z from 0..360 into -180..180, so a roll of 345 reads -15.
    /// </summary>
    static float Roll(LevelScene s) => Mathf.DeltaAngle(0f, s.camera.transform.eulerAngles.z);
    static void Near(float expected, float actual, float tolerance = 0.6f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

    [Fact]
    public void ButtonsTiltTheWorld()
    {
        var s = new LevelScene();
        var mushroom = s.Add<MushroomBehavior>("Mushroom", null, m => m.effectDuration = 3f);
        s.Open();
        Assert.Equal(new[] { true, false, false }, Active(s.buttonsInput, s.tiltInput, s.newInput));
        s.menu.RotateToRight(true);
        Run(0.25f);
        // 60 degrees per second for 0.25 s gives 15 degrees.
        Near(15f, Roll(s));
        Run(1);
        // After 1.25 s in total the roll sits at 30, the most the buttons reach, and gravity x
        // follows tan of the roll while y stays fixed.
        Near(30f, Roll(s), 0.01f);
        Near(20.81f * Mathf.Tan(30f * Mathf.Deg2Rad), Physics.gravity.x, 0.01f);
        Near(-20.81f, Physics.gravity.y, 0.01f);
        s.menu.RotateToRight(false);
        // While the mushroom's 3 s effect lasts, holding a button leaves the roll at 0.
        s.Enter(mushroom);
        s.menu.RotateToRight(true);
        Run(0.5f);
        Near(0f, Roll(s));
        s.menu.RotateToRight(false);
        Run(3);
        s.menu.RotateToRight(true);
        Run(0.25f);
        s.menu.RotateToRight(false);
        Near(15f, Roll(s));
        // The tilt holds at 15 for at least 4.9 s after release. The next 0.7 s covers the 0.5 s
        // that backToStartRotationSpeed 30 needs to undo 15 degrees, ending at exactly 0 with
        // gravity straight down.
        Run(4.9f);
        Near(15f, Roll(s));
        Run(0.7f);
        Assert.Equal(0f, Roll(s));
        Assert.Equal(new Vector3(0f, -20.81f, 0f), Physics.gravity);
    }

    [Fact]
    public void TiltFollowsTheAccelerometerMirroredByTheMushroom()
    {
        var s = new LevelScene();
        var mushroom = s.Add<MushroomBehavior>("Mushroom");
        GameSettingsManager.Instance.SelectTilt();
        s.Open();
        Assert.Equal(new[] { false, true, false }, Active(s.buttonsInput, s.tiltInput, s.newInput));
        // An acceleration of 0.2 on x gives the gravity of a 20-degree tilt.
        Input.acceleration = new Vector3(0.2f, 0f, 0f);
        EngineHost.Frame();
        Near(20.81f * Mathf.Tan(20f * Mathf.Deg2Rad), Physics.gravity.x, 0.01f);
        s.Enter(mushroom);
        // Under the mushroom, 0.5 gives the negative of the 30-degree value: mirrored, and no
        // larger than the button limit.
        Input.acceleration = new Vector3(0.5f, 0f, 0f);
        EngineHost.Frame();
        Near(-20.81f * Mathf.Tan(30f * Mathf.Deg2Rad), Physics.gravity.x, 0.01f);
    }

    [Fact]
    public void NewControlsJumpWithTheOtherSide()
    {
        var s = new LevelScene();
        GameSettingsManager.Instance.SelectNewControlSystem();
        s.Open();
        Assert.Equal(new[] { false, false, true }, Active(s.buttonsInput, s.tiltInput, s.newInput));
        // Left alone only tilts, to -15 after 0.25 s, and leaves vertical speed at 0.
        s.menu.RotateToLeft(true);
        Run(0.25f);
        Near(-15f, Roll(s));
        Assert.Equal(0f, s.Velocity.y);
        // With the left button still held, pressing right jumps at once with speed 20 and adds no
        // tilt back the other way.
        s.menu.RotateToRight(true);
        Assert.Equal(20f, s.Velocity.y);
        Run(0.25f);
        Near(-15f, Roll(s));
    }

    [Fact]
    public void CatJumpsOnlyFromTheGroundHigherOnATrampoline()
    {
        var s = new LevelScene();
        var trampoline = s.Add<BoxCollider>("Trampoline", "Trampoline");
        s.Open();
        // Two units above the ground, Jump changes nothing.
        s.Lift(2f);
        EngineHost.Frame();
        float v = s.Velocity.y;
        s.menu.Jump();
        Assert.Equal(v, s.Velocity.y);
        s.Lift(0f);
        EngineHost.Frame();
        s.Velocity = Vector3.zero;
        s.menu.Jump();
        Assert.Equal(20f, s.Velocity.y);
        s.Lift(2f);
        EngineHost.Frame();
        s.Lift(0f);
        // Falling at 6, faster than maxVelocityForLanding 4, onto the ground sets Landing.
        s.Velocity = new Vector3(0f, -6f, 0f);
        EngineHost.Frame();
        Assert.True(s.catAnimator.GetBool("Landing"));
        s.Velocity = Vector3.zero;
        // A trampoline doubles the jump from 20 to 40.
        s.Enter(trampoline);
        s.menu.Jump();
        Assert.Equal(40f, s.Velocity.y);
    }

    [Fact]
    public void DumplingsGrowTheCatAndHitsShrinkIt()
    {
        var s = new LevelScene();
        var dumpling = s.Add<BoxCollider>("Hinkali", "Hinkali");
        var enemy = s.Add<BoxCollider>("Enemy", "Enemy");
        s.Open();
        Run(1);
        // A hit with no dumplings leaves the count at 0.
        s.Hit(enemy, Vector3.zero, Vector3.up);
        Assert.Equal(0, s.stats.HinkaliCount);
        var sprites = new[] { "small", "small", "small", "medium", "medium", "medium", "huge" };
        for (int i = 1; i <= 7; i++)
        {
            s.Enter(dumpling);
            Run(1);
            // Dumpling i gives scale 1 + 0.1 × i, with the small sprite for 1 to 3, medium for 4
            // to 6 and huge at 7.
            Near(1f + 0.1f * i, s.body.transform.localScale.x, 0.001f);
            Assert.Equal(sprites[i - 1], s.body.m_Sprite.name);
        }
        Assert.Equal("full", s.callout.calluotText.text);
        Assert.Equal(0, Count("LostHinkali(Clone)"));
        // A hit at 7 drops the count to 6 and sets Hitted on the HUD; 1.1 s later the scale is 1 +
        // 0.1 × 6 = 1.6 with the medium sprite.
        s.Hit(enemy, Vector3.zero, Vector3.up);
        Assert.Equal(6, s.stats.HinkaliCount);
        Assert.True(s.hud.GetBool("Hitted"));
        Run(1.1f);
        Near(1.6f, s.body.transform.localScale.x, 0.001f);
        Assert.Equal("medium", s.body.m_Sprite.name);
        // A hit right after the previous one is ignored; after 3 s the next one counts, giving 5
        // and a second LostHinkali clone.
        s.Hit(enemy, Vector3.zero, Vector3.up);
        Assert.Equal(6, s.stats.HinkaliCount);
        Run(3);
        s.Hit(enemy, Vector3.zero, Vector3.up);
        Assert.Equal(5, s.stats.HinkaliCount);
        Assert.Equal(2, Count("LostHinkali(Clone)"));
        Run(0.6f);
        // Back to 6 dumplings, so the scale returns to 1.6.
        s.Enter(dumpling);
        Run(2);
        Near(1.6f, s.body.transform.localScale.x, 0.001f);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LandingOnAFlyingEnemyWhileJumpingHitsIt(bool jumping)
    {
        var s = new LevelScene();
        var dumpling = s.Add<BoxCollider>("Hinkali", "Hinkali");
        // The bat sits at x 3, to the right of the cat, and has two hits before it falls.
        var bat = s.Add<FlyingEnemyBehavior>("Bat", "FlyingEnemy", f =>
        {
            f.gameObject.AddComponent<Rigidbody>().useGravity = false;
            f.mainCollider = f.gameObject.AddComponent<SphereCollider>();
            f.gameObject.AddComponent<Animator>();
            f.maxHitCount = 2;
        }, new Vector3(3f, 5f, 0f));
        s.Open();
        s.Enter(dumpling);
        Run(1);
        if (jumping) { s.menu.Jump(); s.Lift(1f); EngineHost.Frame(); }
        s.Velocity = new Vector3(0f, -5f, 0f);
        s.Hit(bat.GetComponent<BoxCollider>(), new Vector3(0.5f, 0.5f, 0f), Vector3.up);
        // Landing on the bat mid-jump makes it fall and bounces the cat up at 25 while it keeps
        // its dumpling. Without the jump the cat loses the dumpling and is thrown left at x -34,
        // keeping its downward speed of -5.
        Assert.Equal(jumping, bat.GetComponent<Rigidbody>().useGravity);
        Assert.Equal(jumping ? 1 : 0, s.stats.HinkaliCount);
        Assert.Equal(jumping ? new Vector3(0f, 25f, 0f) : new Vector3(-34f, -5f, 0f), s.Velocity);
    }

    [Fact]
    public void LevelThingsPushTheCatAndCount()
    {
        var s = new LevelScene();
        var vent = s.Add<BoxCollider>("Vent", "Ventik");
        var crack = s.Add<CrackElement>("Crack", "CrackElement", c => c.maxHitCount = 2);
        var ball = s.Add<BallBounce>("Ball", null, b => b.pushPower = 10f, new Vector3(-1f, 1.05f, 0f));
        var push = s.Add<PushAwayObject>("Punch", null, p =>
        {
            p.gameObject.AddComponent<Animator>();
            p.gameObject.AddComponent<AudioSource>();
            p.punchSound = LevelScene.Clip("punch");
            p.pushPower = 5f;
        });
        s.Open();
        // A stationary touch does not meow; a touch left at the default phase (Began) does, and
        // plays the cat's sound.
        Input.SetTouches(new Touch { position = new Vector2(640f, 360f), phase = TouchPhase.Stationary });
        EngineHost.Frame();
        Assert.False(s.catAnimator.GetBool("Meowing"));
        Input.SetTouches(new Touch { position = new Vector2(640f, 360f) });
        EngineHost.Frame();
        Assert.True(s.catAnimator.GetBool("Meowing"));
        Assert.True(s.catAudio.isPlaying);
        s.Velocity = Vector3.zero;
        // One stay message in the vent adds 74 × 0.02 = 1.48 to vertical speed.
        s.Touch("OnTriggerStay", vent);
        Near(74f * 0.02f, s.Velocity.y, 0.001f);
        // With maxHitCount 2, speed 6 counts a hit and speed 4 does not, so the crack disappears
        // only at the second hit at 6.
        foreach (var speed in new[] { 6f, 4f, 6f })
        {
            s.Velocity = new Vector3(speed, 0f, 0f);
            s.Enter(crack);
            Assert.Equal(speed < 6f || crack.HitCount < 2, crack.gameObject.activeSelf);
        }
        s.Velocity = Vector3.zero;
        s.Enter(ball);
        // The ball, placed left of the cat, pushes it right at pushPower 10.
        Assert.Equal(new Vector3(10f, 0f, 0f), s.Velocity);
        // The punch only starts its PushAway animation; velocity changes when PushAwayBody is
        // called, adding pushPower 5 upward.
        s.Enter(push);
        Assert.True(push.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("PushAway"));
        Assert.Equal(new Vector3(10f, 0f, 0f), s.Velocity);
        push.PushAwayBody();
        Assert.Equal(new Vector3(10f, 5f, 0f), s.Velocity);
    }

    [Fact]
    public void GroundZonesChangeTheMaterialAndRaiseDust()
    {
        var s = new LevelScene();
        var ice = new PhysicMaterial("Ice");
        var terrain = s.Add<MeshCollider>("Terrain", null, m => m.sharedMaterial = new PhysicMaterial("Ground"), new Vector3(0f, -20f, 0f));
        var zone = s.Add<ChangePhysicalMaterialTrigger>("IceZone", null, z => { z.materialToSet = ice; z.meshToChange = new[] { terrain, null }; }, new Vector3(5f, 0f, 0f));
        var dust = EngineHost.Prefab("Dust");
        dust.AddComponent<ParticleSystem>();
        var sand = s.Add<GroundParticles>("Sand", null, g => g.particles = dust.transform, new Vector3(0f, -20f, 0f));
        s.Open();
        var point = s.body.CentralPoint.GameObject.GetComponent<Collider>();
        // Entering the zone puts the ice material on the listed terrain and on the body's central
        // point; the null entry in the list is skipped without error.
        s.Enter(zone);
        Assert.Same(ice, terrain.sharedMaterial);
        Assert.Same(ice, point.sharedMaterial);
        // Leaving while the cat is at x 0, left of the zone at x 5, keeps the ice; leaving with
        // the cat at x 10 restores the terrain's ground copy and the body's Jelly.
        s.Exit(zone);
        Assert.Same(ice, point.sharedMaterial);
        s.body.transform.position = new Vector3(10f, 1.05f, 0f);
        s.Exit(zone);
        Assert.Equal("Ground (Instance)", terrain.sharedMaterial.name);
        Assert.Equal("Jelly", point.sharedMaterial.name);
        s.Lift(2f);
        EngineHost.Frame();
        // Entering the sand while airborne, then landing, makes one dust puff at the cat's x and
        // ground height.
        s.Enter(sand);
        s.Lift(0f);
        EngineHost.Frame();
        var puff = Assert.Single(UnityEngine.Object.FindObjectsOfType<ParticleSystem>());
        Assert.Equal(new Vector3(10f, 0f, 0f), puff.transform.position);
        // After leaving the sand, a second landing makes no new puff.
        s.Exit(sand);
        s.Lift(2f);
        EngineHost.Frame();
        s.Lift(0f);
        EngineHost.Frame();
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ParticleSystem>());
    }

    [Theory]
    [InlineData(1, 5, "Story2")]
    [InlineData(5, 4, "MainMenu")]
    public void FinishingTheLastLevelOpensTheNextChapter(int chapter, int level, string returnScene)
    {
        var s = new LevelScene(chapter, level);
        var end = s.AddEnd();
        s.Open();
        s.Enter(end);
        Assert.Equal(level == 5, ChaptersController.Instance.IsChapterUnlocked(chapter + 1));
        Assert.Equal(level == 5 ? chapter + 1 : chapter, ChaptersController.Instance.CurrentChapterIndex);
        Assert.Equal(level == 5 ? 1 : level, LevelsController.Instance.CurrentLevelIndex);
        Assert.Equal(level == 4, LevelsController.Instance.IsLevelUnlocked(chapter, 5));
        Assert.True(LevelsController.Instance.IsLevelPassed(chapter, level));
        Assert.Equal(chapter == 5 ? 1 : 0, Progress("oldfag"));
        Assert.Equal(chapter == 1 ? 1 : 0, Progress("firstoffive"));
        // No dumpling was eaten in either row, and both expect one hungergames step.
        Assert.Equal(1, Progress("hungergames"));
        s.menu.ExitToMainMenu();
        Run(1);
        Assert.Equal(returnScene, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ReplaysStoreOnlyImprovements()
    {
        GameSettingsManager.Instance.LockAllElements();
        var levels = LevelsController.Instance;
        levels.CurrentLevelIndex = 2;
        levels.UnlockLevels(1, 100);
        Assert.Equal(0, Progress("dejavu"));
        // A replay earns a dejavu step, raises the stars from 1 to 3 and keeps the better time of
        // 100 rather than 120.
        levels.UnlockLevels(3, 120);
        Assert.Equal(1, Progress("dejavu"));
        Assert.Equal(3, levels.GetStarsOfLevel(1, 2));
        Assert.Equal(100, levels.GetJourneyDuration(1, 2));
        // Two stars do not lower the stored three, but 90 s replaces 100 as the best time and
        // score.
        levels.UnlockLevels(2, 90);
        Assert.Equal(3, levels.GetStarsOfLevel(1, 2));
        Assert.Equal(3, GameSettingsManager.Instance.TotalStars);
        Assert.Equal(3, Progress("superstar"));
        Assert.Equal(90, levels.GetJourneyDuration(1, 2));
        Assert.Equal(90, UM_GameServiceManager.Scores["Level1.2"]);
        Assert.True(levels.IsLevelUnlocked(1, 3));
    }

    [Theory]
    [InlineData(1, 4)]
    [InlineData(6, 0)]
    public void MissionsFollowTheExactDumplingCount(int chapter, int eaterSteps)
    {
        var s = new LevelScene(chapter, 1, true, M(MissionType.COLLECT_HINKALI, 2), M(MissionType.COLLECT_CANDIES, 3)).Open();
        var popups = new List<string>();
        StatisticsManager.OnMissionCompleted += popups.Add;
        var done = new List<int>();
        // Setting the count directly: 2 completes the dumpling mission, 3 completes the candy one,
        // and going back down undoes them in turn. Only new completions raise popups, so the
        // dumpling popup fires twice.
        foreach (var n in new[] { 1, 2, 3, 2, 1, 2 })
        {
            s.stats.HinkaliCount = n;
            done.Add(s.stats.CompletedMissionsCount);
        }
        Assert.Equal(new[] { 0, 1, 2, 1, 0, 1 }, done);
        Assert.Equal(new[] { "Collect 2 dumplings", "Collect 3 candies", "Collect 2 dumplings" }, popups);
        // Leaving for MainMenu leaves 4 dumplingeaterjunior steps in chapter 1 and none in chapter
        // 6.
        SceneManager.LoadScene("MainMenu");
        EngineHost.Frame();
        Assert.Equal(eaterSteps, Progress("dumplingeaterjunior"));
    }

    [Theory]
    [InlineData(180, true)]
    [InlineData(181, false)]
    public void FinishUnderCountsWholeMinutes(int seconds, bool inTime)
    {
        var s = new LevelScene(1, 1, true, M(MissionType.FINISH_UNDER, 3));
        var end = s.AddEnd();
        s.Open();
        // Half-second steps end 0.5 s past the whole number, yet the stored duration is the whole
        // seconds. 180 s still finishes under 3 minutes, while 181 s does not.
        Run(seconds + 0.5f, 0.5f);
        s.Enter(end);
        Assert.Equal(inTime ? 1 : 0, s.stats.CompletedMissionsCount);
        Assert.Equal(inTime ? 1 : 0, Progress("speedycat"));
        Assert.Equal(seconds, LevelsController.Instance.GetJourneyDuration(1, 1));
    }
}
