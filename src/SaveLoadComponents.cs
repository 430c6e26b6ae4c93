using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Saves whether each other behaviour on its object is enabled.
/// </summary>
public class SaveLoadComponents : MonoBehaviour {
    private IEnumerable<Behaviour> Components {
        get { return GetComponents<Behaviour>().Where(c => c != this); }
    }

    public void OnSave(Queue<object> data) {
        Components.Modify(c => data.Enqueue(c.enabled));
    }

    public void OnLoad(Queue<object> data) {
        Components.Modify(c => c.enabled = (bool)data.Dequeue());
    }
}
