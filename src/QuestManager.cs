using System.Collections.Generic;
using System.Linq;

public class QuestManager : BehaviourSingleton<QuestManager> {
    public List<Quest> activeQuests = new List<Quest>();

    /// <summary>
    /// The name of the active quest, empty when there is none.
    /// </summary>
    public static string ActiveQuest {
        get {
            var manager = instance;
            return manager && manager.activeQuests.Count > 0 ? manager.activeQuests[0].name : string.Empty;
        }
    }

    /// <summary>
    /// Meets every condition of type T on that NPC in the active quests.
    /// </summary>
    public void InvokeCondition<T>(Npc npc) where T : NpcCondition {
        activeQuests.SelectMany(q => q.Conditions).OfType<T>().Where(c => c.Npc == npc).Modify(c => c.Invoke());
    }
}
