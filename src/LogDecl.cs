// Declarations only, so the tree compiles: to be written for real (issue 9) and split into files.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ListView : MonoBehaviour {
    public void SetDataSource<TView, TData>(IEnumerable<TData> data, Action<TView, TData> bind, bool b) where TView : Component { throw new NotImplementedException(); }
}

public class QuestViewLog : MonoBehaviour {
    public List<Quest> Quests = new List<Quest>();
    public string QuestsGroupId = string.Empty;
    public bool Collapsed;
    public void ArrowDownButtonPress() { throw new NotImplementedException(); }
}

public class GroupedQuestViewsController : MonoBehaviour {
    public void CreateOrUpdateQuestView(QuestViewLog view, Quest quest, bool show) { throw new NotImplementedException(); }
}

public class Book : BehaviourSingleton<Book> {
    public void OpenEconomicsPage() { throw new NotImplementedException(); }
}
