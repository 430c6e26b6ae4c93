using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ListView : MonoBehaviour {
    // A child of the list, kept inactive; each item gets a copy of it.
    public GameObject ItemTemplate;

    private readonly Dictionary<object, GameObject> m_Items = new Dictionary<object, GameObject>();
    private Action m_Refresh;

    /// <summary>
    /// Follows the source from now on: each Update makes a view from the template for each new
    /// item, destroys the views of items that left and binds every view again.
    /// </summary>
    public void SetDataSource<TView, TData>(IEnumerable<TData> data, Action<TView, TData> bind, bool clear) where TView : Component {
        m_Refresh = () => {
            foreach (var left in m_Items.Keys.Where(k => !data.Contains((TData)k)).ToList()) {
                Destroy(m_Items[left]);
                m_Items.Remove(left);
            }
            foreach (var d in data) {
                GameObject item;
                if (!m_Items.TryGetValue(d, out item)) {
                    item = (GameObject)Instantiate(ItemTemplate);
                    item.transform.SetParent(ItemTemplate.transform.parent, false);
                    item.SetActive(true);
                    m_Items.Add(d, item);
                }
                bind(item.GetComponent<TView>(), d);
            }
        };
        m_Refresh();
    }

    void Update() {
        if (m_Refresh != null) {
            m_Refresh();
        }
    }
}
