/*
 * Keeps a dictionary of localized strings keyed by the decimal text of numeric ids. The dictionary
 * is filled from a strings.xml file in a per-language folder under the streaming assets path, and
 * lookups go through instance and static methods. Awake and ChangeLocalization both reload the
 * dictionary, and ChangeLocalization then raises OnLocalizationChange so listeners can refresh.
 * GetText reloads lazily when the dictionary is empty, so a lookup made before Awake still finds
 * text. The static Get(string) treats a leading '$' as an id marker, so plain strings pass through
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake also runs in the editor, so strings load while scenes are edited.
/// </summary>
[ExecuteInEditMode]
public class Localization : BehaviourSingleton<Localization> {
    public LanguageSettings m_Settings;

    private Dictionary<string, string> m_Content = new Dictionary<string, string>();

    /// <summary>
    /// Starts with an empty delegate, so the Invoke in ChangeLocalization never meets a null event,
    /// even when nothing has subscribed.
    /// </summary>
    public static event System.Action OnLocalizationChange = delegate { };

    private void Awake() {
        LoadText();
    }

    /// <summary>
    /// The setting is changed and strings are reloaded before the event is raised, so handlers that
    /// read text see the reloaded dictionary.
    /// </summary>
    public void ChangeLocalization(SystemLanguage lang) {
        m_Settings.m_CurrentLanguage = lang;
        LoadText();
        OnLocalizationChange.Invoke();
    }

    public SystemLanguage currentLanguage { get { return m_Settings.lang.Lang; } }

    public string GetText(int id) {

        string value = string.Empty;
        if (m_Content.Count == 0) {
            LoadText();
        }
        // Keys are the id's decimal text, so id 42 looks up "42". A missing key leaves value null,
        // and both a missing and an empty value return a placeholder such as "{string 42 not
        // found}" instead of an empty string.
        m_Content.TryGetValue(id.ToString(), out value);
        if (string.IsNullOrEmpty(value)) {
            return "{string " + id + " not found}";
        }
        return value;
    }

    /// <summary>
    /// With no instance this logs an error and returns the id's digits, so callers still get a
    /// non-null string.
    /// </summary>
    public static string Get(int id) {
        if (instance == null) {
            Debug.LogError("Localization not instantiated");
            return id.ToString();
        }
        return instance.GetText(id);
    }

    /// <summary>
    /// Only strings of two or more characters that start with '$' count as ids. "$12" returns
    /// Get(12), "$$12" escapes to the literal "$12", and "$ab" logs an error and is returned
    /// unchanged. Null, "$" alone and any other string are returned as given.
    /// </summary>
    public static string Get(string id) {
        if (id != null && id.Length > 1 && id[0] == '$') {
            if (id[1] == '$') {
                return id.Substring(1);
            }
            int tmp;
            if (Int32.TryParse(id.Substring(1), out tmp)) {
                return Get(tmp);
            }
            Debug.LogError("Bad string id " + id.Substring(1));
        }
        return id;
    }

    private void LoadText() {
        var doc = new XmlDocument();
        // With no resolver, the parser does not fetch external entities or DTDs while loading.
        doc.XmlResolver = null;
        var path = Path.Combine(Application.streamingAssetsPath, m_Settings.lang.Path);
        var file = Path.Combine(path, "strings.xml");
        doc.Load(file);
        if (doc == null) {
            Debug.LogError("Couldnt load " + file);
            return;
        }
        // The dictionary is cleared only after Load returns, so if Load throws, the previous
        // strings stay in place.
        m_Content.Clear();
        // Only the first element at document level, the root, is read, and its direct string
        // children become entries.
        foreach (XmlNode node in doc.ChildNodes) {
            if (node.NodeType == XmlNodeType.Element) {
                AddContent(node);
                break;
            }
        }
    }

    private void AddContent(XmlNode xNode) {
        foreach (XmlNode node in xNode.ChildNodes) {
            if (node.LocalName.Equals("string")) {
                // Every string element must carry an id attribute. Dictionary.Add throws on a
                // repeated id, so ids must be unique within the file. Empty text is stored as a
                // "String N not found" placeholder.
                var id = node.Attributes.GetNamedItem("id").Value;
                var text = node.InnerText;
                m_Content.Add(id, string.IsNullOrEmpty(text) ? "String " + id + " not found" : text);
            }
        }
    }

    private void LoadSre2Text() {
        var doc = new XmlDocument();
        doc.XmlResolver = null;
        var path = Path.Combine(Path.Combine(Application.streamingAssetsPath, m_Settings.Sre2Path), "beholder.sre2");
        doc.Load(path);
        if (doc == null) {
            Debug.LogError("Couldnt load " + path);
            return;
        }
        m_Content.Clear();
        var nodeList = doc.GetElementsByTagName("string");
        for (var i = 0; i < nodeList.Count; i++) {
            AddSre2Content(nodeList.Item(i), doc);
        }
    }

    private void AddSre2Content(XmlNode xNode, XmlDocument doc) {
        var id = xNode.Attributes.GetNamedItem("id").Value;
        var linkTo = xNode.Attributes.GetNamedItem("link");
        XmlNode node;
        if (linkTo != null && !string.IsNullOrEmpty(linkTo.Value)) {
            node = doc.SelectSingleNode("//string[@id=\"" + linkTo.Value + "\"]");
        } else {
            node = xNode;
        }
        foreach (XmlNode textNode in node.ChildNodes) {
            if (textNode.LocalName.Equals("text")) {
                m_Content.Add(id + textNode.Attributes.GetNamedItem("language").Value, textNode.Attributes.GetNamedItem("value").Value);
            }
        }
    }
}
