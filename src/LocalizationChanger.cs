/*
 * Fills a DropdownEx with the supported languages from the Localization settings and switches the
 * active language when the user picks one. Option positions match SupportedLanguages indices, and
 * OnValueChanged relies on that match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(DropdownEx))]
public class LocalizationChanger : MonoBehaviour {
    private DropdownEx m_Dropdown;

    private void Awake() {
        m_Dropdown = GetComponent<DropdownEx>();
        // The listener is added once, while the options are rebuilt in OnEnable each time the
        // object is enabled.
        m_Dropdown.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnEnable() {
        var options = new List<DropdownEx.OptionData>();
        foreach (var item in Localization.instance.m_Settings.SupportedLanguages) {
            options.Add(new DropdownEx.OptionData(item.SreID));
        }
        m_Dropdown.options = options;
        // The selected entry is the position in SupportedLanguages of the settings entry for the
        // current language.
        m_Dropdown.value = Localization.instance.m_Settings.SupportedLanguages.IndexOf(Localization.instance.m_Settings.GetLanguage(Localization.instance.currentLanguage));
    }

    private void OnValueChanged(int idx) {
        Localization.instance.ChangeLocalization(Localization.instance.m_Settings.SupportedLanguages[idx].Lang);
    }

    private void Update() {
    }
}
