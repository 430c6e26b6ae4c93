/*
 * Holds balance data for NPC jobs and actions, and the callbacks that actions run. SetupAction
 * builds a delegate that first takes one of each expendable item from the first apartment prop
 * holding it, then runs the action's Callback. Each NPCActionCallback subclass applies one effect
 * to the NPC, its apartment or the scene, such as death, arrest, moving out or opening a door.
 * Conditions and modifiers are plain records attached to actions.
 */
using System.Linq;
using UnityEngine;
using NPCCallbacks;

public class Job : BalanceObject {
    public string Name;

    public string SreId;

    public NPCAction[] Timetable;

    public InventoryItem[] Items;

    public int Level;

    public float RentKoefficient = 1.0f;

    public System.Collections.Generic.Dictionary<InventoryItemBase, int> SaleItems = new System.Collections.Generic.Dictionary<InventoryItemBase, int>();
}

public class NPCAction : BalanceObject {
    /// <summary>
    /// Caches every loaded NPCAction asset found by the search, and is filled on first read.
    /// </summary>
    private static NPCAction[] allNpcActions;

    public static NPCAction[] AllNpcActions {
        get {
            if (allNpcActions == null) {
                allNpcActions = Resources.FindObjectsOfTypeAll<NPCAction>();
            }
            return allNpcActions;
        }
        // Any assignment, whatever its value, only clears the cache, so the next read searches
        // again.
        set { allNpcActions = null; }
    }

    public string EventId;

    public string Name;

    public Npc.NPCActions Action;

    public Npc.NPCWalkActions WalkAction;

    /// <summary>
    /// Defaults to a 30-second countdown.
    /// </summary>
    public RealTime CountDown = new RealTime { seconds = 30 };
    
    public NPCCallbacks.NPCActionCallback Callback;

    [SerializeField]
    private Sprite BubbleIcon;

    [SerializeField]
    private System.Collections.Generic.Dictionary<ChaptersSettings.Chapters, Sprite> OverridedBubbleIcons;

    public BubbleController.BubbleActions Bubble;
    
    public RealTime Duration;
    
    public int Priority;
    
    public bool Hide;
    
    public bool NoSaveLoad;
    
    public bool DontSaveProgress;

    public GameObject CustomEffect;

    public ActionAudioSettings Audio;

    public NPCActionCondition[] Conditions;

    public NPCActionModifier[] Modifiers;

    public GameObject[] WayPoints;

    public InventoryItemBase[] CraftedItems;

    public InventoryItemBase[] ExpendItems;
    
    public float WalkScale = 1f;

    public bool LoopAnimation = true;

    public NPCAction NextAction;

    /// <summary>
    /// Delegates to Misc.GetChapterValue with the base icon and the per-chapter overrides.
    /// </summary>
    public Sprite GetBubbleIcon() {
        return Misc.GetChapterValue(BubbleIcon, OverridedBubbleIcons);
    }

    public void SetBubbleIcon(Sprite sprite) {
        Misc.SetChapterValue(BubbleIcon, ref OverridedBubbleIcons, sprite);
    }
    
    public virtual UnityEngine.Events.UnityAction SetupAction(Npc _npc) {
        // The apartment and props are read when the delegate runs, not when it is built.
        return () => {
            if (_npc.apartment != null && ExpendItems != null && ExpendItems.Length > 0) {
                var props = _npc.apartment.GetProps();
                foreach (var i in ExpendItems) {
                    var item = i;
                    // Items are matched by asset name. Only the first prop holding a match loses
                    // one, and an item found nowhere is skipped.
                    var p = props.FirstOrDefault(pr => pr.Inventory.Count(m => m.name.Equals(item.name)) > 0);
                    if (p != null) {
                        p.Inventory.Remove(item, 1, false);
                    }
                }
            }
            if (Callback != null) {
                Callback.Run(_npc, this);
            }
        };
    }

    public virtual void CancelAction(Npc _npc) {
    }

    public virtual void PreAction(Npc _npc) { }

    public bool NoTarget() {
        return WayPoints == null || WayPoints.Length == 0;
    }

    public bool IsImportant() {
        // A priority of 2 or more counts as important.
        return Priority > 1;
    }

    /// <summary>
    /// Base actions need no partner; subclasses can override this and TryPartner.
    /// </summary>
    public virtual Npc FindPartner(Npc _this) {
        return null;
    }

    public virtual bool TryPartner(Npc _this, Npc _partner) {
        return true;
    }

    protected override void OnValidate() {
        base.OnValidate();
    }
}

namespace NPCCallbacks {
    public abstract class NPCActionCallback {
        public abstract void Run(Npc n, NPCAction a);
    }

    public class NPCDead : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            // Besides marking death, this forces every other roomer of the apartment into the
            // game's cry action, aimed at the valid way point under the dead NPC that is nearest
            // to them.
            n.Settler = false;
            n.Dead = true;
            if (n.apartment != null) {
                n.apartment.roomers.Where(npc => npc != n).Modify(npc => {
                    npc.ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_CryAction, Misc.GetNearestValid(n.transform.GetComponentsInChildren<WayPoint>(), npc.transform.position, npc).transform);
                });
            }
            Police.instance.StartRemoveBody(n);
            QuestManager.instance.InvokeCondition<NpcDead>(n);
        }
    }

    public class NPCKill : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            // The NPC is flagged as waiting for arrest before the police start it.
            n.WaitArrest = true;
            Police.instance.StartArrest(n);
        }
    }

    public class NPCAddPoster : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            var target = n.Target;
            // A way point target stands for its parent, which must carry the PosterController.
            if (target.CompareTag("WayPoint")) {
                target = target.parent;
            }
            var poster = target.GetComponent<PosterController>();
            // An existing poster is taken down first, then the first expendable item is added as
            // furniture.
            if (!poster.IsEmpty()) {
                poster.TakePoster();
            }
            poster.AddPoster(a.ExpendItems[0] as InventoryItemFurniture);
        }
    }

    public class NPCMoveOut : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            Dossier.instance.Arrested(n);
            n.MoveOut();
        }
    }

    public class NPCPause : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            n.Settler = false;
        }
    }

    public class NPCDisable : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            // The NPC is made fully transparent, stops being a settler and is deactivated before
            // quests are notified.
            n.SetAlpha(0);
            n.Settler = false;
            n.gameObject.SetActive(false);
            QuestManager.instance.InvokeCondition<NpcDisabled>(n);
        }
    }
    
    public class NPCDisableAnimation : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            var anim = n.GetComponentInChildren<SkeletonAnimation>();
            if (anim) {
                anim.enabled = false; 
            }
        }
    }

    public class NPCBreakDoor : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            // The door is found on the parent of the target. It is opened away from the NPC and
            // then closed, and any dark zone is scheduled to show after the door's close delay.
            var door = n.Target.parent.GetComponent<Door>();
            door.Open(door.transform.position - n.transform.position);
            door.Close();
            if (door.DarkZone) {
                door.DarkZone.DelayedShow(door.CloseDelay, null);
            }
        }
    }

    public class NPCFullaccess : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            // Grants both access flags and full permission on every door of the NPC's apartment.
            n.apartment.FullAccess = true;
            n.apartment.Access = true;
            n.apartment.Doors.Modify(d => {
                d.FullPermission = true;
            });
        }
    }

    public class NPCChange : NPCActionCallback {
        /// <summary>
        /// Acts on its own configured Npc, not on the NPC the action runs for.
        /// </summary>
        public Npc Npc;

        public bool Settler;

        public override void Run(Npc n, NPCAction a) {
            Npc.Settler = Settler;
        }
    }
}

public class NPCActionCondition {
    public readonly NPCType.NPCTypes Id;
    public readonly GameTime Left;
    public readonly GameTime Right;
    public readonly Vector2 Mood;
    public readonly Vector2 Patriotism;
    public readonly Vector2 Loyalty;
}

public class NPCActionModifier {
    public NPCType.NPCTypes Id;
    public NPCStats Stats;
}

/// <summary>
/// Groups the usual and social actions available to NPCs.
/// </summary>
public class NPCActionsData : BalanceObject {
    public NPCAction[] UsualActions;

    public NPCSocialAction[] SocialActions;
}
