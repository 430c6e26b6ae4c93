public class Quest : BalanceObject {
    public bool ShowInLog = true;
    // Quests with the same id share a group in the log; empty for none.
    public string GroupId = string.Empty;

    public QuestCondition[] Conditions = new QuestCondition[0];
}

public class QuestCondition {
    public bool Done;

    public void Invoke() {
        Done = true;
    }
}

/// <summary>
/// A condition about one NPC.
/// </summary>
public class NpcCondition : QuestCondition {
    public Npc Npc;
}

public class NpcDead : NpcCondition {
}

public class NpcDisabled : NpcCondition {
}
