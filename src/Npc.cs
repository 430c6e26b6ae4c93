/*
 * Holds an NPC's home, state flags and current action. Forcing an action cancels the old one
 * first, and moving out removes the NPC from its apartment's roomers.
 */
using UnityEngine;

public class Npc : MonoBehaviour {
    public enum NPCActions { }

    public enum NPCWalkActions { }

    public bool Settler;

    public bool Dead;

    public bool WaitArrest;

    public Apartment apartment;

    public Transform Target;

    public NPCAction CurrentAction;

    /// <summary>
    /// Drops the current action and takes this one toward the target.
    /// </summary>
    public void ForceApplyAction(NPCAction action, Transform target) {
        if (CurrentAction != null) {
            CurrentAction.CancelAction(this);
        }
        CurrentAction = action;
        Target = target;
        // PreAction runs after Target is set, so the action can read the new target.
        action.PreAction(this);
    }

    public void MoveOut() {
        if (apartment != null) {
            apartment.roomers.Remove(this);
        }
        apartment = null;
        Settler = false;
    }

    public void SetAlpha(float a) {
        GetComponentInChildren<SkeletonAnimation>().skeleton.a = a;
    }
}
