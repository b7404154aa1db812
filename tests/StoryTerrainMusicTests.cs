/*
 * Story tests assemble a StoryManager or GameEndStory from inactive objects through Loader, Story
 * and Frame, then drive it with SkipButton, Escape or direct calls and check the text, the active
 * frame and the loaded scene. Game-end tests open a LevelScene, finish it with FinishAndPressBack
 * and follow the fade timeline and the unlock flags it sets. Terrain tests check that fill,
 * outline and collider triangles face the view for either input winding, measuring signed area
 * with Cross and Areas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Stories, game end and terrain here; the prototype scene and music in StoryTerrainMusicTests.Prototype.cs.
public partial class StoryTerrainMusicTests : GameTest
{
    /// <summary>
    /// Creates the object inactive, so components added to it do not wake until the caller has set
    /// their fields and activates it.
    /// </summary>
    static GameObject Off(string name) { var g = new GameObject(name); g.SetActive(false); return g; }

    static LoadingScreen Loader(string level)
    {
        // The loading screen starts inactive; the story switches it on when it is done, and the
        // screen then loads levelName.
        var g = Off("Loading");
        g.AddComponent<Image>();
        var l = g.AddComponent<LoadingScreen>();
        l.levelName = level;
        l.loadingProgressText = Make<Text>();
        return l;
    }

    /// <summary>
    /// Fields are assigned while the object is inactive and only then is it activated, so the
    /// manager starts with its text, loader and frames in place.
    /// </summary>
    static T Story<T>(LoadingScreen loader, params FrameInfo[] frames) where T : StoryManager
    {
        var g = Off("Story");
        var s = g.AddComponent<T>();
        s.textComponent = g.AddComponent<Text>();
        s.loadingScreen = loader;
        s.frameInfos = frames;
        g.SetActive(true);
        return s;
    }

    static FrameInfo Frame(bool on, params string[] lines)
    {
        var g = new GameObject("Frame");
        // on decides whether the frame starts visible; keys such as chapter1_name appear as
        // "Chapter 1" in the text asserts.
        g.SetActive(on);
        return new FrameInfo { frameObject = g, expressions = lines };
    }

    [Fact]
    public void StoryTypesEachFrameLineByLineThenLoads()
    {
        var loader = Loader("MainMenu");
        FrameInfo f0 = Frame(true, "chapter1_name", "chapter2_name"), f1 = Frame(false, "loading");
        var story = Story<StoryManager>(loader, f0, f1);
        var text = story.textComponent;
        // 0.04 s types the first four characters of "Chapter 1".
        EngineHost.Frame(0.04f);
        Assert.True(story.IsTextAnimating);
        Assert.Equal("Chap", text.text);
        // Skip while a line is typing completes it; skip on a finished line starts the next line;
        // skip on a frame's last line hides that frame and shows the next; skip on the last
        // frame's last line activates the loader.
        story.SkipButton();
        Assert.Equal("Chapter 1", text.text);
        story.SkipButton();
        Run(0.2f);
        Assert.Equal("Chapter 2", text.text);
        story.SkipButton();
        Assert.False(f0.frameObject.activeSelf);
        Assert.True(f1.frameObject.activeSelf);
        Run(0.2f);
        Assert.Equal("Loading...", text.text);
        Assert.False(loader.gameObject.activeSelf);
        story.SkipButton();
        Assert.True(loader.gameObject.activeSelf);
        Run(0.1f);
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(1, 1, false, true)]
    [InlineData(5, 5, false, false)]
    [InlineData(5, 5, true, true)]
    public void EscapeSkipsStoryExceptInTheGameEnding(int chapter, int level, bool fromMenu, bool skips)
    {
        // Only chapter 5, level 5, reached from play rather than from the menu, keeps the story on
        // screen when Escape is pressed; every other case activates the loader.
        ChaptersController.Instance.CurrentChapterIndex = chapter;
        LevelsController.Instance.CurrentLevelIndex = level;
        GameSettingsManager.IsStoryLoadedFromMainMenu = fromMenu;
        var loader = Loader("MainMenu");
        // One frame runs before Escape, so the story is already running when the key is read.
        Story<StoryManager>(loader, Frame(true, "a"));
        EngineHost.Frame();
        Input.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.Equal(skips, loader.gameObject.activeSelf);
    }

    [Fact]
    public void AnimatorEventAdvancesLinesOnlyWhileEnabled()
    {
        var events = Make<AnimatorEventsManager>();
        var g = Off("Text");
        var ui = g.AddComponent<AnimatedTextUI>();
        ui.textComponent = g.AddComponent<Text>();
        ui.animatorEventsManager = events;
        ui.expressions = new[] { "chapter1_name", "x" };
        ui.additionalString = "loading";
        g.SetActive(true);
        // Within 0.5 s the first expression and then the additional string are typed onto the same
        // text.
        events.AllowAnimatingText();
        Run(0.5f);
        Assert.Equal("Chapter 1Loading...", ui.textComponent.text);
        // Once the component is disabled, another event must not advance it, so the index stays at
        // 0.
        g.SetActive(false);
        events.AllowAnimatingText();
        Assert.Equal(0, ui.CurrentExpressionIndex);
    }

    [Fact]
    public void GameEndStoryRestartsTheLevelOrReturnsToMenu()
    {
        int builds = 0;
        // Counts builds instead of recording names: the initial load is build 1, and RestartLevel
        // must rebuild the same scene as build 2.
        EngineHost.SceneBuilder = n => builds++;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Level5_5");
        EngineHost.Frame();
        var story = Story<GameEndStory>(Loader("MainMenu"), Frame(true, "a"));
        story.RestartLevel();
        Run(0.1f);
        Assert.Equal(2, builds);
        Assert.Equal("Level5_5", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        story = Story<GameEndStory>(Loader("MainMenu"), Frame(true, "a"));
        // ReturnToMainMenu must load the loader's MainMenu scene within 0.1 s.
        story.ReturnToMainMenu();
        Run(0.1f);
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Puts a collider on a Blob-tagged object and sends it to the trigger's OnTriggerEnter; one
    /// frame passes first, so components made just before have had their first frame.
    /// </summary>
    static void Eat(MonoBehaviour trigger)
    {
        var blob = new GameObject("Blob") { tag = "Blob" }.AddComponent<SphereCollider>();
        EngineHost.Frame();
        trigger.gameObject.SendMessage("OnTriggerEnter", blob);
    }

    static T GameEnd<T>(GameObject level, GameObject story) where T : GameEndManager
    {
        // The manager object stays inactive for the caller; the fade-in image starts transparent
        // on an inactive object, and the fade-out image starts opaque black.
        var g = Off("GameEnd");
        var m = g.AddComponent<T>();
        m.disableObjects = new[] { level };
        m.storyObject = story;
        m.fadeInBackground = Off("FadeIn").AddComponent<Image>();
        m.fadeInBackground.color = new Color(0, 0, 0, 0);
        m.fadeOutBackground = Make<Image>("FadeOut");
        m.fadeOutBackground.color = Color.black;
        return m;
    }

    /// <summary>Plays the opened level to its end, shows the level-complete menu (app rated, so no rate-us cat) and
    /// presses its back button.</summary>
    static void FinishAndPressBack(LevelScene s, LevelEndTrigger end)
    {
        GameSettingsManager.Instance.IsAppRated = true;
        s.Enter(end);
        // 5.1 s lets the level-end sequence finish before the completion menu is opened.
        Run(5.1f);
        s.Go("LvlComplete");
        s.menu.BackToMainMenu();
    }

    [Fact]
    public void FirstFinishOfTheLastLevelFadesToTheStoryAndUnlocksPovar()
    {
        var s = new LevelScene(5, 5);
        // All NPCs are locked first, so the POVAR unlock checked below shows the effect of
        // finishing this level.
        MyFriendsManager.Instance.LockAllNPC();
        var levelEnd = s.AddEnd();
        GameObject level = new GameObject("Level"), story = Off("Story");
        var end = GameEnd<GameEndMainGame>(level, story);
        end.sleepingChoo = new GameObject("Sleeping");
        end.stayingChoo = new GameObject("Staying");
        end.gameObject.SetActive(true);
        // With no finish recorded, sleepingChoo is active and stayingChoo inactive when the level
        // opens.
        s.Open();
        Assert.True(end.sleepingChoo.activeSelf);
        Assert.False(end.stayingChoo.activeSelf);

        FinishAndPressBack(s, levelEnd);
        Assert.True(ChaptersController.Instance.IsChapterUnlocked(6));
        Assert.True(MyFriendsManager.Instance.IsFriendUnlocked(MyFriendsManager.FriendType.POVAR));
        Assert.True(GameSettingsManager.Instance.IsLastStoryShown);
        // Timeline after pressing back: at 1.5 s the fade-in is part way and the level still
        // shows; by 3.1 s the level is hidden and the story shown; by 6.1 s the fade-out image is
        // off and no other scene has been loaded.
        Run(1.5f);
        Assert.InRange(end.fadeInBackground.color.a, 0.1f, 0.9f);
        Assert.True(level.activeSelf);
        Run(1.6f);
        Assert.False(level.activeSelf);
        Assert.True(story.activeSelf);
        Run(3f);
        Assert.False(end.fadeOutBackground.gameObject.activeSelf);
        Assert.Equal("Level5.5", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        NoErrors();
    }

    [Fact]
    public void StayingCatAfterLastLevelAndDlcEndMarksItsChapter()
    {
        // A recorded time for level 5, 5 counts as an earlier finish, so the staying variant shows
        // instead of the sleeping one.
        LevelsController.Instance.SetLevelStarsAndTime(5, 5, 0, 60);
        var main = GameEnd<GameEndMainGame>(new GameObject("Level"), Off("Story"));
        main.sleepingChoo = new GameObject("Sleeping");
        main.stayingChoo = Off("Staying");
        main.gameObject.SetActive(true);
        EngineHost.Frame();
        Assert.True(main.stayingChoo.activeSelf);
        Assert.False(main.sleepingChoo.activeSelf);
        // The main-game manager is switched off before the DLC run.
        main.gameObject.SetActive(false);

        var s = new LevelScene(6, 5);
        var levelEnd = s.AddEnd();
        GameObject level = new GameObject("Level"), story = Off("Story");
        // Finishing the last level of chapter 6 marks that chapter's end story as shown but leaves
        // the main last-story flag unset, and the DLC story appears within 3.1 s.
        GameEnd<GameEndDLC>(level, story).gameObject.SetActive(true);
        s.Open();
        FinishAndPressBack(s, levelEnd);
        Assert.True(GameSettingsManager.Instance.IsEndDLCStoryShown(6));
        Assert.False(GameSettingsManager.Instance.IsLastStoryShown);
        Run(3.1f);
        Assert.True(story.activeSelf);
    }

    static JTbSkinCollection Skins(params string[] names)
    {
        var c = ScriptableObject.CreateInstance<JTbSkinCollection>();
        foreach (var n in names)
        {
            // Each skin gets 64×64 textures and one Top outline whose main segment uses the bottom
            // half of the outline atlas in UV space.
            var skin = new JTbSkinCollection.Skin(n, c) { Texture = new Texture2D(64, 64), OutlineAtlasTexture = new Texture2D(64, 64) };
            var o = new JTbSkinCollection.Outline(skin) { Side = JTbSkinCollection.Outline.SideOption.Top };
            o.MainSegment = new JTbSkinCollection.Outline.Segment { Type = JTbSkinCollection.Outline.Segment.SegmentType.Main, TextureRect = new Rect(0, 0, 1, 0.5f) };
            skin.Outlines.Add(o);
            c.Skins.Add(skin);
        }
        return c;
    }

    // Twice the signed area in x/y: negative for a clockwise (front-facing) triangle.
    static float Cross(Vector3 a, Vector3 b, Vector3 c) => (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);

    /// <summary>
    /// Signed area of each triangle in index order, half of Cross; a sum of -16 means the 4×4 fill
    /// is fully covered and wound clockwise.
    /// </summary>
    static float[] Areas(Vector3[] v, int[] tris) => Enumerable.Range(0, tris.Length / 3).Select(i => Cross(v[tris[3 * i]], v[tris[3 * i + 1]], v[tris[3 * i + 2]]) / 2).ToArray();

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TerrainBuildsFillOutlineAndColliderFacingTheViewEitherWayRound(bool reversed)
    {
        var t = Make<JTbTerrain>();
        t.Smooth = false;
        var square = new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 4), new Vector2(0, 4) };
        // Either input order must give the same facing, so the square is run both forwards and
        // reversed.
        t.Vertices.AddRange(reversed ? square.Reverse() : square);
        t.ColliderType = JTbTerrain.ColliderOption.Collider_3D;
        var skins = Skins("grass", "rock");
        t.SetSkin(skins, 0);

        var mesh = t.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(2, mesh.subMeshCount);
        var fill = Areas(mesh.vertices, mesh.GetTriangles(0));
        // 16 is the area of the 4×4 square; every triangle being negative shows the builder flips
        // anticlockwise input.
        Assert.Equal(-16f, fill.Sum(), 3);
        Assert.All(fill, a => Assert.True(a < 0));
        var outline = mesh.GetTriangles(1);
        Assert.All(Areas(mesh.vertices, outline), a => Assert.True(a <= 0));
        // Only the top edge gets an outline; it lies within 0.5 of y 4 and reaches 4.5 at its top.
        Assert.All(outline, i => Assert.InRange(mesh.vertices[i].y, 3.49f, 4.51f));
        Assert.Equal(4.5f, outline.Max(i => mesh.vertices[i].y), 3);
        // Submesh 0 uses the skin's fill material and submesh 1 its outline material, in that
        // order.
        Assert.Equal(new[] { skins.Skins[0].Material, skins.Skins[0].OutlineMaterial }, t.GetComponent<MeshRenderer>().sharedMaterials);
        Vector3[] cv = t.Collider3D.sharedMesh.vertices;
        int[] ct = t.Collider3D.sharedMesh.triangles;
        Assert.Equal(10, cv.Length);
        for (int i = 0; i < ct.Length; i += 3)
        {
            // Outward is the triangle's centre minus the square's centre (2, 2, 0); a positive dot
            // product with the face normal means each collider face points away from the inside.
            var outward = (cv[ct[i]] + cv[ct[i + 1]] + cv[ct[i + 2]]) / 3 - new Vector3(2, 2, 0);
            Assert.True(Vector3.Dot(Vector3.Cross(cv[ct[i + 1]] - cv[ct[i]], cv[ct[i + 2]] - cv[ct[i]]), outward) > 0);
        }
        // A top with a short notch: one run of four edges, the notch bridged, no edge twice.
        var notched = new[] { new Vector2(0, 0), new Vector2(6, 0), new Vector2(6, 4), new Vector2(4, 4), new Vector2(3.8f, 3.6f), new Vector2(3.6f, 4), new Vector2(0, 4) };
        var oldCollider = t.Collider3D.sharedMesh;
        t.Vertices.Clear();
        t.Vertices.AddRange(reversed ? notched.Reverse() : notched);
        // Rebuild followed by a frame must destroy the previous collider mesh; Unity's overloaded
        // == reports a destroyed object as null.
        t.Rebuild();
        EngineHost.Frame();
        Assert.True(oldCollider == null);
        var m2 = t.GetComponent<MeshFilter>().sharedMesh;
        // The first outline triangle of the notched top must still face the view in both windings.
        Assert.True(Areas(m2.vertices, m2.GetTriangles(1))[0] < 0);
    }

    [Fact]
    public void TerrainSmoothsRecoloursAndChangesSkinByName()
    {
        var t = Make<JTbTerrain>();
        t.Vertices.AddRange(new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 4), new Vector2(0, 4) });
        var skins = Skins("grass", "rock");
        t.SetSkin(skins, 0);
        // Smoothing is on by default here and adds points between the four corners, giving more
        // than 8.
        Assert.True(t.SmothedVertices.Count > 8);
        var mesh = t.GetComponent<MeshFilter>().sharedMesh;
        // A polygon of n points triangulates into n - 2 triangles of 3 indices each.
        Assert.Equal((t.SmothedVertices.Count - 2) * 3, mesh.GetTriangles(0).Length);

        // Setting Color rewrites every vertex colour in the mesh.
        t.Color = Color.red;
        Assert.All(t.GetComponent<MeshFilter>().sharedMesh.colors, c => Assert.Equal(Color.red, c));
        Assert.True(t.SetSkin("rock"));
        Assert.Same(skins.Skins[1].Material, t.GetComponent<MeshRenderer>().sharedMaterials[0]);
        // An unknown name returns false, keeps the current skin index of 1 and logs the missing
        // name.
        Assert.False(t.SetSkin("sand"));
        Assert.Equal(1, t.SkinIndex);
        Assert.Contains(EngineHost.Log, l => l.Contains("Skin not found in collection: sand"));
    }

    [Fact]
    public void PlatformGeneratorLaysASuperellipse()
    {
        var g = Off("Platform");
        var gen = g.AddComponent<PlatformGenearator>();
        gen.NumberOfVertices = 8;
        gen.Power = 2;
        // RandomPower 0 keeps the outline deterministic; the 8 vertices fall every 45°, so
        // vertices 0, 2 and 4 lie on the axes at x 3, y 2 and x -3.
        gen.RandomPower = 0;
        gen.Size = new Vector2(3, 2);
        var terrain = g.GetComponent<JTbTerrain>();
        terrain.SetSkin(Skins("grass"), 0);
        g.SetActive(true);
        EngineHost.Frame();
        Assert.Equal(8, terrain.Vertices.Count);
        Assert.Equal(3f, terrain.Vertices[0].x, 4);
        Assert.Equal(2f, terrain.Vertices[2].y, 4);
        Assert.Equal(-3f, terrain.Vertices[4].x, 4);
        // On the curve |x/3|^p + |y/2|^p = 1, a point with |x/3| = |y/2| has x = 3·0.5^(1/p):
        // 3·0.707 ≈ 2.121 for p 2, and 3·0.917 ≈ 2.751 for p 8, which is nearer the box corner.
        Assert.Equal(3f * Mathf.Sqrt(0.5f), terrain.Vertices[1].x, 4);
        // The terrain smooths the 8 points, so the mesh has more vertices than the outline.
        Assert.True(terrain.GetComponent<MeshFilter>().sharedMesh.vertices.Length > 8);
        gen.Power = 8;
        gen.Rebuild();
        Assert.Equal(3f * Mathf.Pow(0.5f, 1f / 8), terrain.Vertices[1].x, 4);
    }

    [Fact]
    public void TriangulateCutsConcavePolygonsEitherWayRound()
    {
        // An L shape: a 2×2 square less its 1×1 top-right corner, with area 3 and one reflex
        // vertex at (1, 1).
        var l = new List<Vector3> { new Vector3(0, 0), new Vector3(2, 0), new Vector3(2, 1), new Vector3(1, 1), new Vector3(1, 2), new Vector3(0, 2) };
        foreach (var pts in new[] { l, Enumerable.Reverse(l).ToList() })
        {
            var areas = Areas(pts.ToArray(), Triangulate.Points(pts));
            // Six points give 4 triangles, all clockwise and summing to -3, whichever way the list
            // runs.
            Assert.Equal(4, areas.Length);
            Assert.Equal(-3f, areas.Sum(), 4);
            Assert.All(areas, a => Assert.True(a < 0));
        }
        // Two points cannot form a triangle, so the index list is empty.
        Assert.Empty(Triangulate.Points(l.Take(2).ToList()));
    }
}
