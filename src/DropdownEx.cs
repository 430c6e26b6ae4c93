/*
 * Holds option texts and a selected index, and raises onValueChanged with the new index on every
 * assignment.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DropdownEx : MonoBehaviour {
    public class OptionData {
        public string text;

        public OptionData(string text) {
            this.text = text;
        }
    }

    public class DropdownEvent : UnityEvent<int> {
    }

    public List<OptionData> options = new List<OptionData>();

    public DropdownEvent onValueChanged = new DropdownEvent();

    private int m_Value;

    /// <summary>
    /// Setting the value raises onValueChanged, even when it stays the same.
    /// </summary>
    public int value {
        get { return m_Value; }
        set {
            // The field is stored before the event fires, so listeners that read value see the new
            // index. The index is not checked against options.
            m_Value = value;
            onValueChanged.Invoke(value);
        }
    }
}
