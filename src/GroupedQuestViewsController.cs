using UnityEngine;

public class GroupedQuestViewsController : MonoBehaviour {
    /// <summary>
    /// Puts the quest in the view, gives the view the quest's group and shows or hides it.
    /// </summary>
    public void CreateOrUpdateQuestView(QuestViewLog view, Quest quest, bool show) {
        if (!view.Quests.Contains(quest)) {
            view.Quests.Add(quest);
        }
        view.QuestsGroupId = quest.GroupId;
        view.gameObject.SetActive(show);
    }
}
