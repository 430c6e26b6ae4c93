using System;
using System.Collections.Generic;
using UnityEngine;

public class ListView : MonoBehaviour {
    // A child of the list, kept inactive; each item gets a copy of it.
    public GameObject ItemTemplate;

    private readonly List<GameObject> m_Items = new List<GameObject>();

    /// <summary>
    /// Makes one view per item from the template and binds it. With clear, the views made by an
    /// earlier call are destroyed first.
    /// </summary>
    public void SetDataSource<TView, TData>(IEnumerable<TData> data, Action<TView, TData> bind, bool clear) where TView : Component {
        if (clear) {
            foreach (var item in m_Items) {
                Destroy(item);
            }
            m_Items.Clear();
        }
        foreach (var d in data) {
            var item = (GameObject)Instantiate(ItemTemplate);
            item.SetActive(true);
            m_Items.Add(item);
            bind(item.GetComponent<TView>(), d);
        }
    }
}
