/*
 * Tests the string lookup LC.T, how LanguageSettings picks a language, the language dropdown, the
 * localized text, mesh and audio widgets, inline icons and the string export tools. Most tests
 * build a Localization component through the base helper, which defaults to English and Russian
 * with English as the system language. The strings come from the StreamingAssets folder beside the
 * test binaries, except in the export test, which writes its own folder. Private fields are set by
 * reflection, as a loaded scene would have them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalizationTests : EngineTest
{
    /// <summary>
    /// Only fields declared on the object's runtime type are found; a private field of a base class
    /// would make GetField return null.
    /// </summary>
    static void Set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
    }

    [Fact]
    public void StringsLoadForTheLanguageAndReloadBeforeTheChangeEvent()
    {
        var loc = Localization();
        // A number and "$" followed by that number read the same string; with the extra argument
        // true, each "$n" inside the text is replaced, so "$5: $3!" becomes "Language: New game!".
        Assert.Equal("New game", LC.T(3));
        Assert.Equal("Load game", LC.T("$4"));
        Assert.Equal("Language: New game!", LC.T("$5: $3!", true));

        // The handler reads a string while the change event runs, and it gets the Russian text,
        // which shows the strings were reloaded before the event was raised.
        string seen = null;
        System.Action onChange = () => seen = LC.T(3);
        global::Localization.OnLocalizationChange += onChange;
        loc.ChangeLocalization(SystemLanguage.Russian);
        global::Localization.OnLocalizationChange -= onChange;
        Assert.Equal("Новая игра", seen);
    }

    [Fact]
    public void StringIdRules()
    {
        // Before any Localization exists, a lookup returns the id as text and logs the cause.
        Assert.Equal("7", LC.T(7));
        Assert.True(Logged("Localization not instantiated"));
        Localization();
        // "$$" gives a literal dollar sign, a non-numeric id after "$" is kept as written and
        // logged, and an unknown number gives a placeholder.
        Assert.Equal("$x", LC.T("$$x"));
        Assert.Equal("$abc", LC.T("$abc"));
        Assert.True(Logged("Bad string id abc"));
        Assert.Equal("{string 99 not found}", LC.T(99));
    }

    [Fact]
    public void LanguageFallsBackToSystemThenDefaultThenEnglish()
    {
        // The traced order is this: a set current language wins; otherwise the system language if
        // it is supported, then the default if it is supported, and English last. English system
        // gives English, German system gives default Russian, an unsupported French default gives
        // English, and current Russian overrides all.
        var s = Languages(SystemLanguage.English, SystemLanguage.Russian);
        s.m_DefaultLanguage = SystemLanguage.Russian;
        Assert.Equal(SystemLanguage.English, s.lang.Lang);
        Application.systemLanguage = SystemLanguage.German;
        Assert.Equal(SystemLanguage.Russian, s.lang.Lang);
        Assert.True(Logged("System language German is not supported. Use default language Russian"));
        s.m_DefaultLanguage = SystemLanguage.French;
        Assert.Equal(SystemLanguage.English, s.lang.Lang);
        s.m_CurrentLanguage = SystemLanguage.Russian;
        Assert.Equal(SystemLanguage.Russian, s.lang.Lang);
    }

    [Fact]
    public void ChangerListsLanguagesSelectsTheCurrentAndSwitches()
    {
        // With Russian as the system language, the dropdown lists the languages in settings order
        // and selects index 1; setting it to 0 switches the Localization to English.
        Application.systemLanguage = SystemLanguage.Russian;
        var loc = Localization();
        var dropdown = Add<LocalizationChanger>("Languages").GetComponent<DropdownEx>();
        Assert.Equal(new[] { "English", "Russian" }, dropdown.options.Select(o => o.text));
        Assert.Equal(1, dropdown.value);
        dropdown.value = 0;
        Assert.Equal(SystemLanguage.English, loc.currentLanguage);
        Assert.Equal("New game", LC.T("$3"));
    }

    [Fact]
    public void WidgetsShowTheTranslation()
    {
        var loc = Localization();
        var text = Add<LocalizedText>("Title", t => t.text = "$3");
        // A width of 12 breaks "This game is a work of fiction." at spaces into lines of at most
        // 12 characters: 12, 9 and 8.
        var mesh = Add<WrappedTextMesh>("Notice", w => w.Width = 12);
        Add<LocalizedTextMesh>(mesh.gameObject, m => Set(m, "Text", "$2"));
        Host.Frame();
        Assert.Equal("This game is\na work of\nfiction.", mesh.GetComponent<TextMesh>().text);
        // There are four vertices per character, spaces included: "New game" has 8 characters and
        // "Новая игра" has 10.
        Assert.Equal(8 * 4, text.m_Mesh.currentVertCount);

        loc.ChangeLocalization(SystemLanguage.Russian);
        Host.Frame();
        Assert.Equal("Новая игра", text.text);
        Assert.Equal(10 * 4, text.m_Mesh.currentVertCount);
        // savableText keeps the id while text shows the translation.
        Assert.Equal("$3", text.savableText);

        AudioClip en = new AudioClip(), ru = new AudioClip();
        var data = Asset<LocalizedAudioData>();
        data.Clips = new Dictionary<SystemLanguage, AudioClip> { { SystemLanguage.English, en } };
        // The clip for the current language is chosen when the component is added; after a Russian
        // clip is added, Play picks it up for the now-Russian language and starts playback.
        var source = Add<LocalizedAudio>("Voice", a => a.Data = data).GetComponent<AudioSource>();
        Assert.Same(en, source.clip);
        data.Clips[SystemLanguage.Russian] = ru;
        source.GetComponent<LocalizedAudio>().Play(data);
        Assert.Same(ru, source.clip);
        Assert.True(source.isPlaying);
    }

    [Fact]
    public void IconsTakeTheirGlyphPlaceAndSize()
    {
        Localization();
        var text = new GameObject("Text").AddComponent<LocalizedText>();
        var x = Add<TextIconSettings>(Child(text.gameObject, "x"));
        Set(x, "m_Scale", new Vector2(2f, 1f));
        Set(x, "m_Offset", new Vector2(1f, 1f));
        var y = Child(text.gameObject, "y").AddComponent<Image>();
        var z = Child(text.gameObject, "z").AddComponent<Image>();
        text.fontSize = 10;
        text.text = "a<icon name=\"x\"/>b<icon name=\"y\" />c<icon name=\"q\"/><icon name=\"z\"/>";
        Host.Frame();

        // Each icon tag becomes one "@" glyph. At font size 10 each glyph here is 10 wide, so
        // glyph i starts at i*10. An icon sits at that start plus half its size plus its offset: x
        // at index 1 is 10 + 20/2 + 1 = 21 across and 10/2 + 1 = 6 up, and y at index 3 is 30 + 5
        // = 35.
        Assert.Equal("a@b@c@@", text.text);
        var box = x.GetComponent<Image>().rectTransform;
        Assert.Equal(new Vector2(20f, 10f), box.sizeDelta);
        Assert.Equal(new Vector2(21f, 6f), box.anchoredPosition);
        Assert.Equal(new Vector2(35f, 5f), y.rectTransform.anchoredPosition);
        // An unknown icon still stands as a glyph, so the next one takes the glyph after it.
        Assert.Equal(new Vector2(65f, 5f), z.rectTransform.anchoredPosition);
        // Glyph 6 is z's "@"; its four vertices collapse onto one point, so the glyph itself draws
        // nothing under the image.
        var glyph = text.m_Mesh.m_Vertices.Skip(24).Take(4).Select(v => v.position).Distinct();
        Assert.Equal(new[] { new Vector3(60f, 10f, 0f) }, glyph);
        // Only names with no child image are logged; x is never.
        Assert.True(Logged("Can't get image with name q"));
        Assert.False(Logged("name x"));
    }

    [Fact]
    public void ToolsExportTheEnabledLanguagesAndDropTheOthers()
    {
        // The export test works in its own folder. DisableLanguagesExcept with the codes "ru" and
        // "en" deletes the German folder and its .meta file, and leaves Russian as the default.
        var dir = Directory.CreateTempSubdirectory().FullName;
        Application.streamingAssetsPath = dir;
        foreach (var d in new[] { "Sre", "English", "Russian", "German" }) Directory.CreateDirectory(Path.Combine(dir, d));
        File.WriteAllText(Path.Combine(dir, "German.meta"), "");
        File.WriteAllText(Path.Combine(dir, "Sre", "beholder.sre2"), "<sre><group name=\"main\">" +
            "<string id=\"1\"><text language=\"en\" value=\"Yes\"/><text language=\"ru\" value=\"Да\"/></string>" +
            "<string id=\"2\" link=\"1\"/></group><group name=\"dbg\"><string id=\"3\"><text language=\"en\" value=\"Cheat\"/></string></group></sre>");
        var s = Languages(SystemLanguage.English, SystemLanguage.Russian, SystemLanguage.German);
        s.Sre2Path = "Sre";
        // Group names are separated by semicolons, and the blank after "dbg;" is ignored, so the
        // dbg group with string 3 is not exported.
        s.ExcludedGroups = "dbg; ";

        Assert.Equal(3, s.SupportedLanguages.Count);
        s.DisableLanguagesExcept(new[] { "ru", "en" });
        Assert.Equal(SystemLanguage.Russian, s.m_DefaultLanguage);
        Assert.False(Directory.Exists(Path.Combine(dir, "German")) || File.Exists(Path.Combine(dir, "German.meta")));
        // The export writes the enabled languages from the Sre folder, and string 2 links to
        // string 1, so it reads "Yes" and "Да". RemoveSre then deletes the source folder.
        s.Export(dir);
        s.RemoveSre(dir);
        Assert.False(Directory.Exists(Path.Combine(dir, "Sre")));

        var loc = Add<Localization>("Localization", l => l.m_Settings = s);
        Assert.Equal("Yes Yes", LC.T("$1 $2", true));
        Assert.Equal("{string 3 not found}", LC.T(3));
        loc.ChangeLocalization(SystemLanguage.Russian);
        Assert.Equal("Да", LC.T(2));
        Directory.Delete(dir, true);
    }
}
