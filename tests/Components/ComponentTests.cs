/*
 * Exercises small scene components, one area per test: random text and style toggles, a local
 * offset held back by raycasts, scene loading and quitting, mass from density presets, tag lookup
 * lists, and a component that turns itself off. Several objects are built inactive so their fields
 * are set before Awake and OnEnable run. StandInEngine frames and seconds drive Start, Update and
 * delayed work.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ComponentTests : SceneTest
{
    [Fact]
    public void RandomText_PicksALineOnEachEnable_AndTestMeshProControlsFlipOneStyleAtATime()
    {
        var go = new GameObject("text");
        // The object is inactive so the Text lines are in place before RandomText's first enable.
        go.SetActive(false);
        var text = go.AddComponent<TMP_Text>();
        go.AddComponent<RandomText>().Text = new[] { "a", "b", "c" };
        var seen = new System.Collections.Generic.HashSet<string>();
        // Sixty enables over three lines: the chance of missing one is about 3 × (2/3)^60, so all
        // three should appear.
        for (int i = 0; i < 60; i++)
        {
            go.SetActive(true);
            seen.Add(text.text);
            go.SetActive(false);
        }
        Assert.Equal(new[] { "a", "b", "c" }, seen.OrderBy(s => s));

        var controls = go.AddComponent<TestMeshProControls>();
        controls.Bold = true;
        controls.Underline = true;
        controls.Strikethrough = true;
        controls.Highlight = true;
        Assert.Equal(FontStyles.Bold | FontStyles.Underline | FontStyles.Strikethrough | FontStyles.Highlight, text.fontStyle);
        // Clearing one flag leaves the other three set.
        controls.Underline = false;
        Assert.Equal(FontStyles.Bold | FontStyles.Strikethrough | FontStyles.Highlight, text.fontStyle);
        controls.Bold = false;
        controls.Highlight = false;
        Assert.True(controls.Strikethrough && !controls.Bold && !controls.Underline && !controls.Highlight);
        // Clearing Bold when it is already false changes nothing; with Strikethrough also off, the
        // style is Normal.
        controls.Strikethrough = false;
        controls.Bold = false;
        Assert.Equal(FontStyles.Normal, text.fontStyle);
    }

    [Fact]
    public void RaycastControlLocalPosition_ReturnsToItsOffset_AndStopsInFrontOfAWall()
    {
        var parent = new GameObject("pivot");
        var child = new GameObject("camera");
        child.transform.SetParent(parent.transform);
        // The local position at the moment the component is added becomes its offset.
        child.transform.localPosition = new Vector3(0, 0, -4);
        var control = child.AddComponent<RaycastControlLocalPosition>();
        // Moving the child away is undone in one frame.
        child.transform.localPosition = new Vector3(3, 3, 3);
        StandInEngine.RunFrame();
        Assert.Equal(new Vector3(0, 0, -4), child.transform.localPosition);

        var wall = new GameObject("wall");
        wall.transform.position = new Vector3(0, 0, -2);
        // The wall spans z -2.1 to -1.9, across the line from pivot to offset. The ray hits its
        // face at -1.9, and the child is expected at -1.65, 0.25 short of the hit.
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.2f);
        StandInEngine.RunFrame();
        Assert.True((child.transform.position - new Vector3(0, 0, -1.65f)).magnitude < 1e-4f);

        // With the wall gone the child returns to its offset, and its gizmo is a red line from the
        // pivot at the origin to the offset.
        wall.SetActive(false);
        StandInEngine.RunFrame();
        Assert.Equal(new Vector3(0, 0, -4), child.transform.localPosition);
        StandInEngine.SendMessageTo(control, "OnDrawGizmos");
        Assert.Equal(("Line", Vector3.zero, new Vector3(0, 0, -4), Color.red), Gizmos.Drawn.Select(d => (d.kind, d.a, d.b, d.color)).Last());
    }

    private static SceneLoader Loader(string scene, bool onEnable, bool onStart, float delay)
    {
        var go = new GameObject("loader");
        // The loader is built inactive so its private settings are written before OnEnable;
        // activating it then triggers a LoadOnEnable load at once.
        go.SetActive(false);
        var loader = go.AddComponent<SceneLoader>();
        Set(loader, "SceneName", scene);
        Set(loader, "Mode", LoadSceneMode.Additive);
        Set(loader, "LoadOnEnable", onEnable);
        Set(loader, "LoadOnStart", onStart);
        Set(loader, "LoadDelay", delay);
        go.SetActive(true);
        return loader;
    }

    [Fact]
    public void SceneLoader_LoadsOnEnableStartOrDelay_DontDestroyOnLoadSurvives_QuitApplicationQuits()
    {
        Loader("enable", true, false, 0);
        Loader("start", false, true, 0);
        Loader("later", false, true, 0.5f);
        // Before any frame only the enable loader has loaded; the start loader loads on the first
        // frame.
        Assert.Equal(new[] { "enable" }, SceneManager.Loaded.Select(l => l.sceneName));
        StandInEngine.RunFrame();
        Assert.Equal(new[] { "enable", "start" }, SceneManager.Loaded.Select(l => l.sceneName));
        // The 0.5 s delay has not run out after 0.4 s more, and has after a further 0.2 s.
        StandInEngine.RunSeconds(0.4f);
        Assert.Equal(2, SceneManager.Loaded.Count);
        StandInEngine.RunSeconds(0.2f);
        Assert.Equal(("later", LoadSceneMode.Additive), SceneManager.Loaded[2]);

        var holder = new GameObject("holder");
        var kept = new GameObject("kept");
        kept.transform.SetParent(holder.transform);
        // Adding DontDestroyOnLoad detaches the object from its parent.
        kept.AddComponent<DontDestroyOnLoad>();
        Assert.Null(kept.transform.parent);
        var single = Loader("single", false, false, 0);
        Set(single, "Mode", LoadSceneMode.Single);
        // A Single-mode load destroys the other scene objects, the loader itself included, but
        // keeps the object marked to survive.
        single.LoadNow();
        Assert.Equal(("single", LoadSceneMode.Single), SceneManager.Loaded.Last());
        Assert.True(holder == null && single == null && kept != null);

        // QuitNow quits once, as QuitCount shows.
        kept.AddComponent<QuitApplication>().QuitNow();
        Assert.Equal(1, Application.QuitCount);
    }

    [Fact]
    public void SetMassFromDensity_UsesTenTimesThePresetDensityAndTheColliderVolume()
    {
        // Each pair is a preset message name and the mass per unit volume the test expects for it.
        foreach (var (preset, density) in new[] { ("Sponge", 2.5f), ("Water", 10f), ("Granite", 26f) })
        {
            var go = new GameObject(preset);
            go.SetActive(false);
            var body = go.AddComponent<Rigidbody>();
            // The 2 × 1 × 1 box has volume 2, so for example Water expects 2 × 10 = 20.
            go.AddComponent<BoxCollider>().size = new Vector3(2, 1, 1);
            // The preset message reaches the component while the object is inactive, and the mass
            // is checked after activation.
            StandInEngine.SendMessageTo(go.AddComponent<SetMassFromDensity>(), preset);
            go.SetActive(true);
            Assert.Equal(2 * density, body.mass, 4);
        }
    }

    private static GameObject Tagged(string tag)
    {
        var go = new GameObject(tag);
        Set(go.AddComponent<Tag>(), "tag", tag);
        return go;
    }

    [Fact]
    public void Tag_ListsObjectsAfterStart_DropsDestroyedOnes_AndIsClearedAtStartUp()
    {
        var a = Tagged("enemy");
        var b = Tagged("enemy");
        Tagged("other");
        // The list is empty before Start. The same list object later holds both enemies, so the
        // returned list is live.
        var enemies = Tag.GetAllTaggedObjects("enemy");
        Assert.Empty(enemies);
        StandInEngine.RunFrame();
        Assert.Equal(new[] { a, b }, enemies);
        // A destroyed object is gone from the list after the next frame.
        Object.Destroy(a);
        StandInEngine.RunFrame();
        Assert.Equal(new[] { b }, Tag.GetAllTaggedObjects("enemy"));

        // A boss destroyed before its Start never enters the list, so only the second one is
        // found.
        Object.DestroyImmediate(Tagged("boss"));
        var boss = Tagged("boss");
        StandInEngine.RunFrame();
        Assert.Equal(new[] { boss }, Tag.GetAllTaggedObjects("boss"));

        // Starting a new scene empties the whole tag table.
        StandInEngine.NewScene();
        Assert.Empty(Tag.TaggedObjects);
    }

    [Fact]
    public void Comment_DisablesItselfOnAwake()
    {
        Assert.False(new GameObject("note").AddComponent<Comment>().enabled);
    }
}
