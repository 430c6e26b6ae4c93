/*
 * Drives the quest log. It binds the list of active quests from QuestManager and coordinates the
 * QuestViewLog children: expanding a quest's view, checking collapse state and reacting when a
 * view is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;
using System.Linq;

public class Log : BehaviourSingleton<Log> {
    public ListView ActiveQuestsList;

    private void Start() {
        var viewsController = GetComponent<GroupedQuestViewsController>();

        // Each quest goes to the views controller with its ShowInLog flag when its view is created
        // or updated.
        ActiveQuestsList.SetDataSource<QuestViewLog, Quest>(BehaviourSingleton<QuestManager>.instance.activeQuests,
            (questView, quest) => {
                viewsController.CreateOrUpdateQuestView(questView, quest, quest.ShowInLog); 
            },
            true);
    }

    private void Update() {
    }

    public void TryExpandLogView(Quest quest) {
        if (quest == null) {
            return;
        }
        var views = this.GetComponentsInChildren<QuestViewLog>();
        // Only the first view whose Quests contains the quest is pressed, and a quest with no view
        // does nothing.
        var questView = views.FirstOrDefault(v => v.Quests.Contains(quest));
        if (questView) {
            questView.ArrowDownButtonPress();
        }
    }

    public bool AllViewsCollapsedExcept(QuestViewLog view) {
        var views = this.GetComponentsInChildren<QuestViewLog>();
        if (views.Length <= 1) {
            return true;
        }

        // If the given view's group id is empty, every other view is checked; otherwise only views
        // in a different group are checked. The result is true when all checked views are
        // collapsed, and also when there is at most one view.
        return views
            .Where(v => view.QuestsGroupId == string.Empty && !v.Equals(view) || v.QuestsGroupId != view.QuestsGroupId)
            .All(v => v.Collapsed);
    }

    public void OnQuestViewLogDestroyed(QuestViewLog view) {
        // The destroyed view is excluded because it may still be among the children. If exactly
        // one view remains, its arrow-down press is triggered.
        var data = this.GetComponentsInChildren<QuestViewLog>().Where(v => v != view);
        if (data.Count() == 1) {
            data.ToArray()[0].ArrowDownButtonPress();
        }
    }
}
