/*
 * Covers several small MonoBehaviours: the ClockProgress countdown, the quest Log with its
 * QuestViewLog views, Money's economy tab, the debug memory overlay and
 * SkeletonUtilityKinematicShadow. Helpers build each object graph with Add and Child and run any
 * frame it needs before returning, so tests can assert straight away. Clock fixes the frame time
 * so the countdown's state after a given number of frames is known.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SmallJobsTests : EngineTest
{
    private static ClockProgress Clock()
    {
        // A fixed step of 0.125 s per frame puts the 2 s countdown's end within a known frame
        // count: no callback after 15 frames, and one after 18.
        Time.deltaTime = 0.125f;
        var go = new GameObject("Clock");
        var clock = Add<ClockProgress>(go, c => { c.progress = Child(go, "Fill").AddComponent<Image>(); c.text = Child(go, "Time").AddComponent<Text>(); });
        // Starts hidden. StartProgress shows the clock, and the clock hides itself at the end.
        go.SetActive(false);
        return clock;
    }

    [Fact]
    public void ClockCountsDownAndCallsBackOnceAtTheEnd()
    {
        var clock = Clock();
        var calls = 0;
        clock.StartProgress(2f, () => calls++);
        Host.Frames(3);
        Assert.True(clock.gameObject.activeSelf);
        Assert.Equal(0.25f, clock.progress.fillAmount);
        Assert.Equal("01:50", clock.text.text);
        Host.Frames(12);
        Assert.Equal(0, calls);
        Host.Frames(3);
        Assert.False(clock.gameObject.activeSelf);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void ClockCancelledBeforeTheEndNeverCallsBack()
    {
        var clock = Clock();
        var calls = 0;
        clock.StartProgress(2f, () => calls++);
        Host.Frames(5);
        // Cancel hides the clock and drops the callback, so it never fires even after the 2 s mark
        // has passed.
        clock.Cancel();
        Assert.False(clock.gameObject.activeSelf);
        Host.Frames(20);
        Assert.Equal(0, calls);
    }

    private static Quest Quest(string group, bool show = true)
    {
        var quest = Asset<Quest>();
        quest.GroupId = group;
        quest.ShowInLog = show;
        return quest;
    }

    private static Log QuestLog(params Quest[] quests)
    {
        Add<QuestManager>("Quests", m => m.activeQuests.AddRange(quests));
        var go = new GameObject("Log");
        // The inactive View under List is the template the ListView builds its item views from.
        var template = Child(Child(go, "List"), "View");
        template.SetActive(false);
        template.AddComponent<QuestViewLog>();
        Add<GroupedQuestViewsController>(go);
        var log = Add<Log>(go, l => l.ActiveQuestsList = Add<ListView>(template.transform.parent.gameObject, v => v.ItemTemplate = template));
        // One frame lets the log build its views before the helper returns.
        Host.Frame();
        return log;
    }

    [Fact]
    public void LogShowsActiveQuestsAndExpandsAQuestsView()
    {
        var shown = Quest("");
        var hidden = Quest("", false);
        var log = QuestLog(shown, hidden);
        // Child 2 holds the hidden quest's view, which stays inactive. Only the shown quest's view
        // is found among the active children.
        Assert.Equal(new[] { hidden }, log.ActiveQuestsList.transform.GetChild(2).GetComponent<QuestViewLog>().Quests);
        var view = Assert.Single(log.GetComponentsInChildren<QuestViewLog>());
        Assert.Equal(new[] { shown }, view.Quests);
        view.Collapsed = true;
        // Expanding twice must leave the view expanded rather than toggle it back.
        log.TryExpandLogView(shown);
        log.TryExpandLogView(shown);
        Assert.False(view.Collapsed);

        // The log follows the quests: a view for a new quest, none left for a removed one.
        var quests = QuestManager.instance.activeQuests;
        var added = Quest("");
        quests.Add(added);
        quests.Remove(hidden);
        Host.Frame();
        // Passing true includes inactive views, so this checks every view the log holds.
        Assert.Equal(new[] { shown, added }, log.GetComponentsInChildren<QuestViewLog>(true).SelectMany(v => v.Quests));
        view.Collapsed = true;
        // Removing added leaves a single view. Being the last one left, it expands.
        quests.Remove(added);
        Host.Frame();
        Assert.Same(view, Assert.Single(log.GetComponentsInChildren<QuestViewLog>()));
        Assert.False(view.Collapsed);
    }

    [Fact]
    public void GroupedViewsSkipTheirOwnGroupAndTheLastViewLeftExpands()
    {
        // One ungrouped quest and two quests in group g.
        var log = QuestLog(Quest(""), Quest("g"), Quest("g"));
        var v = log.GetComponentsInChildren<QuestViewLog>();
        v[0].Collapsed = v[1].Collapsed = true;
        // v[2] shares v[1]'s group g, so it is skipped when checking for v[1] but counted when
        // checking for v[0].
        Assert.True(log.AllViewsCollapsedExcept(v[1]));
        Assert.False(log.AllViewsCollapsedExcept(v[0]));
        v[0].Collapsed = false;
        v[2].Collapsed = true;
        Assert.False(log.AllViewsCollapsedExcept(v[1]));

        v[0].Collapsed = true;
        // Destroying v[2] leaves both remaining views collapsed. Destroying v[1] leaves v[0]
        // alone, and it expands.
        GameObject.Destroy(v[2].gameObject);
        Assert.True(v[0].Collapsed && v[1].Collapsed);
        GameObject.Destroy(v[1].gameObject);
        Assert.False(v[0].Collapsed);
    }

    [Fact]
    public void EconomyTabOpensItsPageOnlyWhileTheBookIsOpen()
    {
        var book = Add<Book>("Book", b => b.EconomicsPage = Child(b.gameObject, "Economics"));
        book.EconomicsPage.SetActive(false);
        var money = Add<Money>("Money", m => m.Toggle = Add<Toggle>("Tab"));
        Host.Frame();
        // While the book is active, the tab turns on and shows the page. Once the book is
        // inactive, the call changes neither.
        money.ShowEconomyTab();
        Assert.True(book.EconomicsPage.activeSelf && money.Toggle.isOn);

        book.EconomicsPage.SetActive(false);
        money.Toggle.isOn = false;
        book.gameObject.SetActive(false);
        money.ShowEconomyTab();
        Assert.False(book.EconomicsPage.activeSelf || money.Toggle.isOn);
    }

    [Fact]
    public void MemoryOverlayDrawsInDebugBuildsOnly()
    {
        Debug.isDebugBuild = true;
        Add<MemoryUi>("Memory");
        // M forces at least two generation-2 collections and draws a single red label with the
        // total allocated memory in whole MB. The label is compared within 1 MB because allocation
        // moves between the draw and the check.
        var collections = GC.CollectionCount(2);
        Host.Press(KeyCode.M);
        Host.Frame();
        Assert.True(GC.CollectionCount(2) >= collections + 2);
        var label = Assert.Single(GUI.s_Labels);
        var mb = Profiler.GetTotalAllocatedMemory() / 1048576;
        Assert.InRange(long.Parse(label.Key.Replace("MB", "")), mb - 1, mb + 1);
        Assert.Equal(Color.red, label.Value.normal.textColor);

        // Outside debug builds, the next frame draws no label.
        Debug.isDebugBuild = false;
        Host.Frame();
        Assert.Empty(GUI.s_Labels);
    }

    private static GameObject Bone(GameObject parent, string name)
    {
        var bone = Child(parent, name);
        // Each bone's SkeletonUtilityBone is named after its GameObject.
        bone.AddComponent<SkeletonUtilityBone>().boneName = name;
        return bone;
    }

    [Fact]
    public void ShadowKeepsThePhysicsAndDrivesOnlyBonesWithABody()
    {
        var character = new GameObject("Character");
        var hip = Child(character, "Hip");
        // A hip scale of 2 turns the arm joint's connected anchor (1,0,0) into (2,0,0) on the
        // shadow.
        hip.transform.localScale = new Vector3(2f, 2f, 2f);
        hip.AddComponent<Rigidbody>();
        var arm = Bone(hip, "arm");
        arm.AddComponent<Rigidbody>();
        arm.AddComponent<Collider>();
        arm.AddComponent<Joint>().connectedAnchor = Vector3.right;
        var head = Bone(hip, "head");
        hip.AddComponent<SkeletonUtilityKinematicShadow>();
        Host.Frame();
        // The shadow is the character's second child: a copy of the hip that holds every joint,
        // body and collider, while the original keeps none of them and the copy keeps no scripts.
        var shadow = character.transform.GetChild(1);
        Assert.Equal(new Vector3(2f, 0f, 0f), shadow.GetComponentInChildren<Joint>().connectedAnchor);
        Assert.DoesNotContain(hip.GetComponentsInChildren<Component>(), c => c is Joint || c is Rigidbody || c is Collider);
        Assert.Empty(shadow.GetComponentsInChildren<MonoBehaviour>());

        // The shadow root follows the hip. The arm, which has a body, takes its shadow bone's
        // local position, while the head, which has none, stays at zero.
        hip.transform.position = new Vector3(5f, 0f, 0f);
        shadow.GetChild(0).localPosition = new Vector3(3f, 4f, 0f);
        shadow.GetChild(1).localPosition = new Vector3(7f, 7f, 0f);
        Host.Frame();
        Assert.Equal(hip.transform.position, shadow.position);
        Assert.Equal(new Vector3(3f, 4f, 0f), arm.transform.localPosition);
        Assert.Equal(Vector3.zero, head.transform.localPosition);
    }
}
