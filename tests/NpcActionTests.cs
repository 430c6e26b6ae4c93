/*
 * Tests the NPC action callbacks run through NPCAction.SetupAction: taking items, death, arrest
 * and move-out, posters, disabling, door breaking and full access. At places a child component at
 * an x position, Roomer makes a settled tenant of an apartment, and Run builds an action asset and
 * calls the delegate SetupAction returns. Condition registers a quest condition with a new
 * QuestManager so a callback can mark it done. Effects that wait for an Update are checked after
 * Host.Frame.
 */
using NPCCallbacks;
using UnityEngine;
using Xunit;

public class NpcActionTests : EngineTest
{
    /// <summary>
    /// Every child is named "c"; only its x position matters, for the distance checks.
    /// </summary>
    private static T At<T>(Component parent, float x, System.Action<T> setup = null) where T : Component
    {
        var c = Add(Child(parent.gameObject, "c"), setup);
        c.transform.position = new Vector3(x, 0, 0);
        return c;
    }

    private static Npc Roomer(Apartment flat, float x = 0)
    {
        // The apartment and Settler are set before Awake; the roomer list is filled separately.
        var npc = At<Npc>(flat, x, n => { n.apartment = flat; n.Settler = true; });
        flat.roomers.Add(npc);
        return npc;
    }

    private static void Run(NPCActionCallback callback, Npc npc, params InventoryItemBase[] expend)
    {
        var action = Asset<NPCAction>("Act");
        action.Callback = callback;
        action.ExpendItems = expend;
        // SetupAction only builds the delegate; the work happens when it is called.
        action.SetupAction(npc)();
    }

    private static T Condition<T>() where T : NpcCondition, new()
    {
        var condition = new T();
        Add<QuestManager>("Quests").activeQuests.Add(new Quest { Conditions = new QuestCondition[] { condition } });
        return condition;
    }

    [Fact]
    public void SetupActionTakesOneUnitByNameFromTheFirstPropHoldingItThenRunsTheCallback()
    {
        var flat = Add<Apartment>("Flat");
        var first = At<Prop>(flat, 1);
        var second = At<Prop>(flat, 2);
        var held = Asset<InventoryItem>("Bread");
        first.Inventory.Items[Asset<InventoryItem>("Soap")] = 1;
        second.Inventory.Items[held] = 2;
        var npc = Roomer(flat);

        // Items match by name: a new asset named "Bread" takes one unit from the second prop (2 to
        // 1), because the first prop holds only Soap. The callback then runs and clears Settler.
        Run(new NPCPause(), npc, Asset<InventoryItem>("Bread"));
        Assert.Equal(1, second.Inventory.Items[held]);
        Assert.False(npc.Settler);

        // After MoveOut nothing is taken and the count stays 1, yet the callback still runs and
        // clears Settler again.
        npc.MoveOut();
        npc.Settler = true;
        Run(new NPCPause(), npc, held);
        Assert.Equal(1, second.Inventory.Items[held]);
        Assert.False(npc.Settler);
    }

    [Fact]
    public void ActionListIsCachedUntilAssignedAndBubbleIconFollowsTheChapter()
    {
        // The list is built on its first read after being nulled, so it holds A but not B, which
        // is created later. Any assignment, even an empty array, makes the next read build it
        // again, this time with B.
        NPCAction.AllNpcActions = null;
        var a = Asset<NPCAction>("A");
        Assert.Contains(a, NPCAction.AllNpcActions);
        var b = Asset<NPCAction>("B");
        Assert.DoesNotContain(b, NPCAction.AllNpcActions);
        NPCAction.AllNpcActions = new NPCAction[0];
        Assert.Contains(b, NPCAction.AllNpcActions);

        // The icon is stored per chapter, and the chapter read is the one set on this asset: the
        // icon set under BlissfulSleep is absent under Base.
        var chapters = Asset<ChaptersSettings>();
        chapters.CurrentChapter = ChaptersSettings.Chapters.BlissfulSleep;
        var icon = new Sprite();
        a.SetBubbleIcon(icon);
        Assert.Same(icon, a.GetBubbleIcon());
        chapters.CurrentChapter = ChaptersSettings.Chapters.Base;
        Assert.Null(a.GetBubbleIcon());
    }

    [Fact]
    public void DeadNpcSendsRoomersToCryAtTheirOwnWaypointsWhileAnyIsFreeAndThePoliceTakeTheBody()
    {
        var cry = Asset<NPCAction>("Cry");
        Asset<GameSettings>().m_CryAction = cry;
        Add<Police>("Police");
        var condition = Condition<NpcDead>();
        var flat = Add<Apartment>("Flat");
        var dead = Roomer(flat);
        condition.Npc = dead;
        // The waypoints are children of the dead NPC, at x -1 and 1; the roomers stand at -2, -3
        // and -4.
        var near = At<WayPoint>(dead, -1);
        var far = At<WayPoint>(dead, 1);
        var first = Roomer(flat, -2);
        var second = Roomer(flat, -3);
        var third = Roomer(flat, -4);

        // Each roomer gets the Cry action and a free waypoint: the first takes the nearer one at
        // -1 and the second the one at 1. The third finds none free and gets the nearest.
        Run(new NPCDead(), dead);
        Assert.True(dead.Dead);
        Assert.False(dead.Settler);
        Assert.Same(cry, second.CurrentAction);
        Assert.Same(near.transform, first.Target);
        Assert.Same(far.transform, second.Target);
        // Every point is taken: the nearest one.
        Assert.Same(near.transform, third.Target);
        Assert.True(condition.Done);
        Assert.True(dead.gameObject.activeSelf);

        // The body stays active until the next Update, when it is deactivated and removed from the
        // flat.
        Host.Frame();
        Assert.False(dead.gameObject.activeSelf);
        Assert.DoesNotContain(dead, flat.roomers);
    }

    [Fact]
    public void KilledNpcIsArrestedOnThePolicesUpdateAndMoveOutGoesInTheDossier()
    {
        Add<Police>("Police");
        var dossier = Add<Dossier>("Dossier");
        var flat = Add<Apartment>("Flat");
        var killer = Roomer(flat);
        var leaver = Roomer(flat);

        // NPCKill only marks the NPC for arrest; the Police's Update clears the mark and the
        // apartment.
        Run(new NPCKill(), killer);
        Assert.True(killer.WaitArrest);
        Host.Frame();
        Assert.False(killer.WaitArrest);
        Assert.Null(killer.apartment);

        // A move-out is recorded in the dossier's Arrests as well, after the killer, and both
        // roomers have left the flat.
        Run(new NPCMoveOut(), leaver);
        Assert.Equal(new[] { killer, leaver }, dossier.Arrests);
        Assert.Empty(flat.roomers);
    }

    [Fact]
    public void PosterAtAWaypointTargetGoesOnItsParentReplacingTheOldOne()
    {
        // The waypoint is found by its tag, and the poster is set on the PosterController of its
        // parent, replacing "Old".
        var wall = Add<PosterController>("Wall", p => p.Poster = Asset<InventoryItemFurniture>("Old"));
        var point = Child(wall.gameObject, "Point");
        point.tag = "WayPoint";
        var npc = Roomer(Add<Apartment>("Flat"));
        npc.Target = point.transform;
        var poster = Asset<InventoryItemFurniture>("New");
        Run(new NPCAddPoster(), npc, poster);
        Assert.Same(poster, wall.Poster);
    }

    [Fact]
    public void DisableCallbacksHideTheNpcAndChangeSetsTheConfiguredNpc()
    {
        var condition = Condition<NpcDisabled>();
        var flat = Add<Apartment>("Flat");
        var npc = Roomer(flat);
        var skeleton = Add<SkeletonAnimation>(npc.gameObject);
        condition.Npc = npc;

        // NPCDisableAnimation only turns the skeleton animation off. NPCDisable sets the
        // skeleton's alpha to 0, clears Settler, deactivates the object and marks the condition
        // done.
        Run(new NPCDisableAnimation(), npc);
        Assert.False(skeleton.enabled);
        Run(new NPCDisable(), npc);
        Assert.Equal(0, skeleton.skeleton.a);
        Assert.False(npc.Settler);
        Assert.False(npc.gameObject.activeSelf);
        Assert.True(condition.Done);

        var other = Roomer(flat);
        // NPCChange sets Settler on the NPC it is configured with, not on the one running it,
        // which stays a settler.
        Run(new NPCChange { Npc = npc, Settler = true }, other);
        Assert.True(npc.Settler);
        Assert.True(other.Settler);
    }

    [Fact]
    public void BrokenDoorLightsTheFlatThenShutsAndDarkensAfterItsDelayAndFullAccessOpensTheFlat()
    {
        // With CloseDelay 0.1 and the base frame time of 0.02, the door is still open after one
        // frame and shut after seven (0.14 s).
        var zone = Add<DarkZone>("Zone", z => z.Shade = new GameObject("Shade"));
        var door = Add<Door>("Door", d => { d.DarkZone = zone; d.CloseDelay = 0.1f; });
        var flat = Add<Apartment>("Flat", f => f.Doors = new[] { door });
        var npc = Roomer(flat);
        npc.Target = Child(door.gameObject, "Point").transform;

        Run(new NPCBreakDoor(), npc);
        Assert.True(door.Opened);
        Assert.False(zone.Shade.activeSelf);
        Host.Frame();
        Assert.True(door.Opened);
        Assert.False(zone.Shade.activeSelf);
        for (var i = 0; i < 6; i++) Host.Frame();
        Assert.False(door.Opened);
        Assert.True(zone.Shade.activeSelf);

        // Full access sets the flat's FullAccess and Access and the door's FullPermission.
        Run(new NPCFullaccess(), npc);
        Assert.True(flat.FullAccess && flat.Access && door.FullPermission);
    }
}
