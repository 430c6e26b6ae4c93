/*
 * Queues body removals and arrests as actions and runs them in the police's next Update.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Bodies and arrests are dealt with on the police's next Update.
/// </summary>
public class Police : BehaviourSingleton<Police> {
    private readonly List<Action> m_Pending = new List<Action>();

    public void StartRemoveBody(Npc npc) {
        m_Pending.Add(() => {
            npc.MoveOut();
            npc.gameObject.SetActive(false);
        });
    }

    public void StartArrest(Npc npc) {
        m_Pending.Add(() => {
            Dossier.instance.Arrested(npc);
            npc.MoveOut();
            npc.WaitArrest = false;
        });
    }

    private void Update() {
        // The list is copied and cleared before the actions run, so an action that queues another
        // one leaves it for the following Update.
        var pending = m_Pending.ToArray();
        m_Pending.Clear();
        pending.Modify(a => a());
    }
}
