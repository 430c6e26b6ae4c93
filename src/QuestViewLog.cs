using System.Collections.Generic;
using UnityEngine;

public class QuestViewLog : MonoBehaviour {
    public List<Quest> Quests = new List<Quest>();
    // Empty when the view is not in a group.
    public string QuestsGroupId = string.Empty;
    public bool Collapsed;

    public void ArrowDownButtonPress() {
        Collapsed = false;
    }

    void OnDestroy() {
        Log.instance.OnQuestViewLogDestroyed(this);
    }
}
