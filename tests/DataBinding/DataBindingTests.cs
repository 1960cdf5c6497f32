/*
 * Checks data binding. A binding reads the value at a path from a named source, optionally
 * compares or formats it, and writes it to a field, property or method of a component. An array
 * binding creates one child per array entry, and each child reads its own entry through paths that
 * begin with '^'. The tests cover comparisons, formats, updates while disabled, sources that
 * appear after the binding, order, limits, index lists, children created over several frames,
 * prefabs chosen by entry type, entries nested in entries, and the mission values driven by player
 * input. Objects are set up inactive so that bindings see their final settings when they enable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataBindingTests : SceneTest
{
    /// <summary>
    /// Item is an array entry with a Name value. Gem derives from it so that a prefab can be chosen
    /// by entry type.
    /// </summary>
    public class Item : IDataSource { public DataValue<string> Name = new DataValue<string>(); }
    public class Gem : Item { }
    /// <summary>
    /// Src is the singleton that paths such as Src/Num address: the source name followed by the
    /// field.
    /// </summary>
    public class Src : DataSource<Src>
    {
        public DataValue<Item[]> Items = new DataValue<Item[]>();
        public DataValue<IndexDataSource[]> Order = new DataValue<IndexDataSource[]>();
        public DataValue<int> Num = new DataValue<int>();
        public DataValue<string> Word = new DataValue<string>();
        public DataValue<Src[]> Subs = new DataValue<Src[]>();
    }
    /// <summary>
    /// LateSrc.Instance is first touched after a binding already points at it, which tests binding
    /// to a source that does not yet exist.
    /// </summary>
    public class LateSrc : DataSource<LateSrc> { public DataValue<int> Num = new DataValue<int>(); }
    public class BindTarget : MonoBehaviour { public string m_text; public bool m_on; public float Size { get; set; } }
    /// <summary>
    /// Row records the index the array gives it, so tests can read which entry each child holds.
    /// </summary>
    public class Row : DataBindingArrayChild { public int m_index; public override void SetIndex(int index) => m_index = index; }

    static Item Named(Item i, string n) { i.Name.SetValue(n); return i; }
    static Item[] Items(params string[] n) => n.Select(s => Named(new Item(), s)).ToArray();
    static IndexDataSource Idx(int i) { var x = new IndexDataSource(); x.Index.SetValue(i); return x; }
    /// <summary>
    /// Names and Indices list children in hierarchy order, which is the order the array builds them
    /// in.
    /// </summary>
    static string Names(Component c) => string.Join(",", c.GetComponentsInChildren<BindTarget>().Select(t => t.m_text));
    static string Indices(Component c) => string.Join(",", c.GetComponentsInChildren<Row>().Select(r => r.m_index));

    /// <summary>
    /// m_propertyName has the form Component or Component[index], then a member name, and the tests
    /// use fields, properties and a method called with '()'.
    /// </summary>
    static DataBinding Bind(GameObject go, string prop, string path)
    {
        var b = go.AddComponent<DataBinding>();
        b.m_propertyName = prop;
        b.m_dataPath = path;
        return b;
    }

    /// <summary>
    /// The template sits under an inactive parent so its own components never enable. Its text
    /// reads Name from whatever entry it is given, and its data path names the array it belongs to.
    /// </summary>
    static DataBindingArrayChild Template(string name)
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        var row = new GameObject(name);
        row.transform.SetParent(holder.transform);
        row.AddComponent<BindTarget>();
        Bind(row, "BindTarget/m_text", "^/Name");
        var c = row.AddComponent<Row>();
        c.m_dataPath = "Src/Items";
        return c;
    }

    /// <summary>
    /// The list starts inactive so that settings made before SetActive(true) are in place when it
    /// first builds.
    /// </summary>
    static DataBindingArray List(DataBindingArrayChild prefab)
    {
        var go = new GameObject("List");
        go.SetActive(false);
        var a = go.AddComponent<DataBindingArray>();
        a.m_itemPrefab = prefab;
        return a;
    }

    [Fact]
    public void DataBinding_SetsConvertedSourceValues_OnMembersAndActiveState()
    {
        var src = Src.Instance;
        src.Num.SetValue(3);
        src.Word.SetValue("hi");
        var go = new GameObject("T");
        go.SetActive(false);
        var t0 = go.AddComponent<BindTarget>();
        var t1 = go.AddComponent<BindTarget>();
        // m_on gets the negation of Num > 5: with 3 the comparison is false, so m_on is true, and
        // with 7 it becomes false.
        var on = Bind(go, "BindTarget/m_on", "Src/Num");
        on.m_comparison = DataSourceUtils.Operator.GreaterThan;
        on.m_compareTo = 5;
        on.m_oppositeBoolValue = true;
        // BindTarget[1] selects the second BindTarget on the object. Num is formatted through
        // x{0}, giving x3.
        var text = Bind(go, "BindTarget[1]/m_text", "Src/Num");
        text.m_stringFormat = "x{0}";
        int changes = 0;
        text.m_onValueChange.AddListener(() => changes++);
        // Size is a float, so the int 3 becomes 3f. This binding also keeps updating while its
        // object is disabled.
        Bind(go, "BindTarget/Size", "Src/Num").m_updateWhenDisabled = true;
        Bind(go, "BindTarget/m_text", "Src/Word").m_stringFormat = "<{0}>";
        Bind(go, "BindTarget[1]/Size", "LateSrc/Num");
        var gate = new GameObject("Gate");
        gate.SetActive(false);
        // The method is called with the value as a bool: 1 activates the gate and 0 deactivates
        // it.
        Bind(gate, "GameObject/SetActive()", "Src/Num");
        go.SetActive(true);
        gate.SetActive(true);
        Assert.True(t0.m_on);
        Assert.Equal(("x3", 3f, "<hi>"), (t1.m_text, t0.Size, t0.m_text));

        src.Num.SetValue(7);
        Assert.False(t0.m_on);
        Assert.Equal(("x7", 7f), (t1.m_text, t0.Size));
        LateSrc.Instance.Num.SetValue(4);
        Assert.Equal(4f, t1.Size);
        // Setting StringFormat reformats the current value at once, giving y7.
        text.StringFormat = "y{0}";
        Assert.Equal("y7", t1.m_text);
        // While IgnoreSourceUpdates is set the text stays at y7. Clearing it applies the pending 8
        // immediately.
        text.IgnoreSourceUpdates = true;
        src.Num.SetValue(8);
        Assert.Equal("y7", t1.m_text);
        text.IgnoreSourceUpdates = false;
        Assert.Equal("y8", t1.m_text);

        // While the object is disabled only the binding marked to update when disabled follows the
        // 0. The text catches up to y0 on enable. The gate is on its own active object and follows
        // every change.
        go.SetActive(false);
        src.Num.SetValue(0);
        Assert.Equal(("y8", 0f, false), (t1.m_text, t0.Size, gate.activeSelf));
        go.SetActive(true);
        Assert.Equal("y0", t1.m_text);
        src.Num.SetValue(1);
        Assert.True(gate.activeSelf);
        // The six changes are x3, x7, y7, y8, y0 and y1.
        Assert.Equal(6, changes);
    }

    [Fact]
    public void DataBindingArray_MakesOneChildPerEntry_ThatReadsItsEntry()
    {
        Src.Instance.Items.SetValue(Items("a", "b"));
        var a = List(Template("Row"));
        // m_maxItems caps the number of children, and m_numberChildren appends each child's index
        // to its name, so the second child is Row1.
        a.m_maxItems = 5;
        a.m_numberChildren = true;
        a.gameObject.SetActive(true);
        StandInEngine.RunFrame();
        Assert.Equal("a,b", Names(a));
        Assert.Equal("Row1", a.transform.GetChild(1).name);

        // A new array rebuilds the children, and two frames give the rebuild time to finish.
        Src.Instance.Items.SetValue(Items("c", "d", "e"));
        StandInEngine.RunFrames(2);
        Assert.Equal("c,d,e", Names(a));
        a.m_maxItems = 2;
        a.UpdateDataBinding();
        StandInEngine.RunFrames(2);
        Assert.Equal("c,d", Names(a));
        // A cap of 0 means no cap. Reversed order builds e,d,c, and each child still receives its
        // entry's index: 2,1,0.
        a.m_maxItems = 0;
        a.m_reverseOrder = true;
        a.UpdateDataBinding();
        StandInEngine.RunFrames(2);
        Assert.Equal(("e,d,c", "2,1,0"), (Names(a), Indices(a)));
        // m_childIndexOverride shows only the entry at that index (1 is d) and takes effect
        // without calling UpdateDataBinding.
        a.m_childIndexOverride = 1;
        StandInEngine.RunFrames(2);
        Assert.Equal(("d", "1"), (Names(a), Indices(a)));

        a.m_childIndexOverride = -1;
        a.m_reverseOrder = false;
        // An index source lists which entries to show and in what order: 2 then 0 gives e,c.
        // Changing only that list is enough to rebuild.
        Src.Instance.Order.SetValue(new[] { Idx(2), Idx(0) });
        a.m_indexSource = "Src/Order";
        a.UpdateDataBinding();
        StandInEngine.RunFrames(2);
        Assert.Equal("e,c", Names(a));
        Src.Instance.Order.SetValue(new[] { Idx(1) });
        StandInEngine.RunFrames(2);
        Assert.Equal("d", Names(a));

        // A list destroyed before its source exists must still have no source value after the
        // source is registered, so destroying it ends its wait for the source.
        var gone = List(Template("Row"));
        gone.m_itemPrefab.m_dataPath = "GoneSrc/Items";
        gone.gameObject.SetActive(true);
        Object.Destroy(gone.gameObject);
        StandInEngine.RunFrame();
        IDataSource.Register("GoneSrc", new Src());
        Assert.Null(Get(gone, "m_sourceValue"));
    }

    [Fact]
    public void DataBindingArray_StaggersChildren_AndPicksPrefabsByEntryType()
    {
        Item[] items = Items("a", "b", "c");
        Src.Instance.Items.SetValue(items);
        var a = List(Template("Row"));
        // An entry whose type name is in m_prefabTypes uses the override at the same position, so
        // Gem entries get the Gem template.
        a.m_prefabOverrides.Add(Template("Gem"));
        ((List<string>)Get(a, "m_prefabTypes")).Add(typeof(Gem).FullName);
        // The list creates two children per frame and then waits two frames. After three frames
        // two of the three children exist, and the completion event fires only on the frame after
        // the last child is made.
        a.m_childrenToInstantiateEachFrame = 2;
        a.m_frameWaitBeforeNextInstantiation = 2;
        int done = 0;
        a.m_onChildrenInstantiated.AddListener(() => done++);
        a.gameObject.SetActive(true);
        StandInEngine.RunFrames(3);
        Assert.Equal(2, a.transform.childCount);
        StandInEngine.RunFrame();
        Assert.Equal(("a,b,c", 0), (Names(a), done));
        StandInEngine.RunFrame();
        Assert.Equal(1, done);

        // -1 creates all children at once. Replacing an entry with a Gem swaps that child's
        // prefab, so child 1 becomes Gem(Clone).
        a.m_childrenToInstantiateEachFrame = -1;
        items[1] = Named(new Gem(), "g");
        StandInEngine.RunFrames(3);
        Assert.Equal(("a,g,c", "Gem(Clone)"), (Names(a), a.transform.GetChild(1).name));
        // Reversed, child 0 holds entry 2 (c, a Row) and child 2 holds entry 0 (h, a Gem), so each
        // child's prefab must follow the entry it holds, not its position.
        items[0] = Named(new Gem(), "h");
        a.m_reverseOrder = true;
        a.UpdateDataBinding();
        StandInEngine.RunFrames(8);
        // done also counts rebuilds: a cached type read from the wrong entry rebuilds every few frames
        Assert.Equal(("c,g,h", "Row(Clone)", "Gem(Clone)", 2), (Names(a), a.transform.GetChild(0).name, a.transform.GetChild(2).name, done));
        // With an override of 2 only c remains, and this one rebuild brings done to 3.
        a.m_childIndexOverride = 2;
        StandInEngine.RunFrames(8);
        Assert.Equal(("c", "Row(Clone)", 3), (Names(a), a.transform.GetChild(0).name, done));
    }

    [Fact]
    public void DataBindingArrayEntry_GivesTheObjectsUnderItOneEntry()
    {
        // Items starts null so the entries bind before any array exists.
        Src.Instance.Items.SetValue(null);
        // Builds an entry for index 1 of the given path, with a child that reads Name from that
        // entry.
        BindTarget Entry(string path)
        {
            var root = new GameObject("Entry");
            root.SetActive(false);
            var e = root.AddComponent<DataBindingArrayEntry>();
            e.m_dataPath = path;
            e.m_index = 1;
            var child = new GameObject("C");
            child.transform.SetParent(root.transform);
            var t = child.AddComponent<BindTarget>();
            Bind(child, "BindTarget/m_text", "^/Name");
            root.SetActive(true);
            return t;
        }
        var t = Entry("Src/Items");
        var list = List(Template("Row"));
        list.m_itemPrefab.m_dataPath = "^/Subs/Items";
        // The list is placed under an entry for index 1 of LateItems/Subs, a source that is
        // registered only later.
        list.transform.SetParent(Entry("LateItems/Subs").transform.parent);
        list.gameObject.SetActive(true);
        Item[] items = Items("p", "q");
        Src.Instance.Items.SetValue(items);
        // The entry follows index 1 of whichever array is current, and it also follows changes to
        // that item's own Name.
        Assert.Equal("q", t.m_text);
        items[1].Name.SetValue("r");
        Assert.Equal("r", t.m_text);
        Src.Instance.Items.SetValue(Items("s", "u"));
        Assert.Equal("u", t.m_text);

        var src = new Src();
        var sub = new Src();
        sub.Items.SetValue(Items("v", "w"));
        src.Subs.SetValue(new[] { null, sub });
        IDataSource.Register("LateItems", src);
        StandInEngine.RunFrame();
        Assert.Equal("v,w", Names(list));
        src.Items.SetValue(Items("x"));
        // Pointing index 1 of Subs back at src itself makes the list show src's items, x.
        src.Subs.SetValue(new[] { null, src });
        StandInEngine.RunFrames(2);
        Assert.Equal("x", Names(list));
    }

    [Fact]
    public void MissionsValues_FollowPlayerInput_ClearUnseenMissions_AndFalloff()
    {
        var m = MissionsDataSource.Instance;
        m.ShowMissions.SetValue(false);
        m.ShowCursor.SetValue(false);
        var report = new GameObject("Report").AddComponent<UserReportingScript>();
        // Creating a player sets both ShowMissions and ShowCursor to true.
        PlayerRig.BarePlayer(Vector3.zero);
        Assert.Equal((true, true), (m.ShowMissions.GetTypedValue(), m.ShowCursor.GetTypedValue()));
        // ToggleMissions hides both values and cancels one user report. A second frame does not
        // toggle them back.
        Input.SetButton("ToggleMissions", true);
        StandInEngine.RunFrame();
        Assert.Equal((false, false, 1), (m.ShowMissions.GetTypedValue(), m.ShowCursor.GetTypedValue(), report.CancelledReports));
        StandInEngine.RunFrame();
        Assert.False(m.ShowMissions.GetTypedValue());
        // F5 shows the cursor without showing missions and creates one report.
        Input.SetKey(KeyCode.F5, true);
        StandInEngine.RunFrame();
        Assert.Equal((false, true, 1), (m.ShowMissions.GetTypedValue(), m.ShowCursor.GetTypedValue(), report.CreatedReports));

        m.HasUnseenMissions.SetValue(true);
        // ClearUnseenMissions clears the flag when it enables, both on creation and on each later
        // enable.
        var clear = new GameObject("Log").AddComponent<ClearUnseenMissions>();
        Assert.False(m.HasUnseenMissions.GetTypedValue());
        m.HasUnseenMissions.SetValue(true);
        clear.gameObject.SetActive(false);
        clear.gameObject.SetActive(true);
        Assert.False(m.HasUnseenMissions.GetTypedValue());

        var v = new DataValue<float>();
        v.SetValue(1f);
        // A falloff of 10 takes 1 down to 0.8. A falloff of 100 then gives exactly 0, not a
        // negative value.
        DataValueUtils.Falloff(v, 10f);
        Assert.Equal(0.8f, v.GetTypedValue(), 4);
        DataValueUtils.Falloff(v, 100f);
        Assert.Equal(0f, v.GetTypedValue());
    }
}
