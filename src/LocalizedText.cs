/*
 * A UI Text that shows localized content and places child Image objects inline wherever the text
 * contains icon tags. The raw text is kept in base.text, and localizedText translates it with LC.T
 * and caches the result until UpdateText clears it; this also happens on each language change
 * while the component is enabled. The displayed text swaps each icon tag for a single '@'.
 * OnPopulateMesh then moves the matching child image onto that character and collapses the
 * character's quad so the glyph is hidden. Preferred sizes are measured on the same displayed
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Localized Text")]
public class LocalizedText : Text {
    public bool localizeAllMatches;

    private string cachedLocalizedText;

    private readonly List<Icon> m_Icons = new List<Icon>();

    private struct Icon {
        public Image Image;
        public Vector2 Scale;
        public Vector2 Offset;
        public int VertexIndex;
    }

    /// <summary>
    /// Matches tags such as &lt;icon name="coin"/&gt;; group 1 is the name of a child Image.
    /// </summary>
    private static readonly Regex m_IconTag = new Regex(@"<icon\s+name=""([^""]+)""\s*\/>", RegexOptions.Singleline);

    public string savableText {
        get { return base.text; }
    }

    public string localizedText {
        get {
            // An empty translation is not cached, so it is computed again on every read.
            if (string.IsNullOrEmpty(cachedLocalizedText))
                cachedLocalizedText = LC.T(base.text, localizeAllMatches);
                
            return cachedLocalizedText;
        }
    }

    public override string text {
        // Each icon tag becomes one '@', which gives the mesh one character quad per icon.
        get { return m_IconTag.Replace(localizedText, "@"); }
        set {
            base.text = value;
            UpdateText();
        }
    }

    public override float preferredWidth {
        get {
            return cachedTextGeneratorForLayout.GetPreferredWidth(text, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit;
        }
    }

    public override float preferredHeight {
        get {
            return cachedTextGeneratorForLayout.GetPreferredHeight(text, GetGenerationSettings(new Vector2(rectTransform.rect.size.x, 0.0f))) / pixelsPerUnit;
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        UpdateText();
        Localization.OnLocalizationChange += UpdateText;
    }

    protected override void OnDisable() {
        base.OnDisable();
        Localization.OnLocalizationChange -= UpdateText;
    }

    private void UpdateText() {
        // Clearing the cache makes the next read run LC.T again, which picks up a new language.
        cachedLocalizedText = null;
        SetAllDirty();
    }

    public override void SetVerticesDirty() {
        base.SetVerticesDirty();
        UpdateIcons();
    }

    /// <summary>
    /// The base build reads m_Text, so the displayed text is swapped in for the build and the raw
    /// text is restored right after, which keeps the tags in base.text.
    /// </summary>
    protected override void OnPopulateMesh(VertexHelper toFill) {
        var tmp = savableText;
        m_Text = text;
        base.OnPopulateMesh(toFill);
        m_Text = tmp;

        UpdateIcons();

        var vert = new UIVertex();
        // Each image is centred on the vertex at VertexIndex, adjusted by half its own size plus
        // the configured offset. Vertices VertexIndex down to VertexIndex-2 are then moved onto
        // vertex VertexIndex-3, which shrinks the quad to a point. Icons whose index is past the
        // vertex count are left as they are.
        m_Icons.Modify(o => {
            var idx = o.VertexIndex;
            var pIdx = idx - 3;
            var rectTransform = o.Image.rectTransform;
            var sizeDelta = rectTransform.sizeDelta;
            if (idx < toFill.currentVertCount) {
                toFill.PopulateUIVertex(ref vert, idx);
                rectTransform.anchoredPosition = new Vector2(vert.position.x + sizeDelta.x / 2f, vert.position.y + sizeDelta.y / 2f) + o.Offset;

                toFill.PopulateUIVertex(ref vert, pIdx);
                var newPosition = vert.position;

                for (var i = idx; i > pIdx; --i) {
                    toFill.PopulateUIVertex(ref vert, idx);
                    vert.position = newPosition;
                    toFill.SetUIVertex(vert, i);
                }
            }
        });
    }

    private void UpdateIcons() {
        m_Icons.Clear();

        // Images are matched by GameObject name, and when names repeat only the first one found is
        // used.
        var images = GetComponentsInChildren<Image>().GroupBy(i => i.name).ToDictionary(k => k.Key, v => v.First());

        var globalIdx = 0;

        // globalIdx counts the characters removed by earlier tags, each of which shrinks to one
        // '@'. For example, with 10-character tags at raw indices 5 and 20, the second '@' sits at
        // 20-9=11, so VertexIndex is 11*4+3=47, the last vertex of that character's quad.
        foreach (Match match in m_IconTag.Matches(localizedText)) {
            var name = match.GetStringValue(1);
            if (string.IsNullOrEmpty(name) || !images.ContainsKey(name)) {
                Debug.LogError("Can't get image with name " + name);
                // An unknown name still advances globalIdx, because its tag was still replaced by
                // '@' in the displayed text.
                globalIdx += match.Length - 1;
                continue;
            }
            var img = images[name];
            var settings = img.GetComponent<TextIconSettings>();
            var icon = new Icon {
                Image = img,
                Scale = settings != null ? settings.scale : Vector2.one,
                Offset = settings != null ? settings.offset : Vector2.zero,
                VertexIndex = (match.Index - globalIdx) * 4 + 3
            };

            // Icon size follows font size: a scale of (1,1) with fontSize 20 gives a 20x20 image.
            icon.Image.rectTransform.sizeDelta = icon.Scale * fontSize;

            m_Icons.Add(icon);

            globalIdx += match.Length - 1;
        }
    }
}
