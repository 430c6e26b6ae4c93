// The start: plays the engine's part. It sets up the player, loads the assets and the first scene
// as the engine would, runs the [RuntimeInitializeOnLoadMethod] methods and the frames, ends each
// logo's animation as the animation system does, and quits once the main menu has loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// Frames each logo's animation lasts.
    /// </summary>
    private const int AnimationFrames = 50;

    public static int Main()
    {
        // Saves and settings go to the Documents folder, as on a desktop.
        Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));
        Application.productName = "Example Game";
        Application.companyName = "Example Studio";
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Application.systemLanguage = SystemLanguage.English;
        Host.CreateWindow("Beholder");

        LoadAssets();
        Host.RegisterScene("MainMenu", () => Console.WriteLine("Scene loaded: MainMenu"));
        // The store controllers start before the scene's objects, as the game's script order has them.
        Host.RunInitializeOnLoadMethods();
        var logos = BuildFirstScene();

        var shown = new Dictionary<GameObject, int>();
        while (SceneManager.GetActiveScene().name != "MainMenu" && !Host.quitRequested && Host.frameCount < 10000)
        {
            Host.Frame();
            // The animation system: each animation that is showing ends after its frames; the load
            // notice shows once its animator is enabled.
            foreach (var logo in logos.Logos.Select(l => l.Logo).Concat(new[] { logos.LoadNotice }.Where(n => n && n.GetComponent<Animator>().enabled)).Where(g => g && g.activeInHierarchy))
            {
                int frames;
                shown.TryGetValue(logo, out frames);
                if (frames == 0)
                {
                    var text = logo.GetComponentInChildren<Text>();
                    Console.WriteLine("Shown: " + logo.name + (text ? ": " + text.text : string.Empty));
                }
                shown[logo] = ++frames;
                if (frames == AnimationFrames && logos.enabled)
                {
                    logos.OnLogoAnimationFinished(logo == logos.LoadNotice ? "load_notice_finish" : "logo_finish");
                }
            }
        }
        if (Host.quitRequested) Console.WriteLine("The game asked to quit.");
        else Host.Frame();
        return 0;
    }

    private static void LoadAssets()
    {
        var languages = ScriptableObject.CreateInstance<LanguageSettings>();
        languages.name = "LanguageSettings";
        typeof(LanguageSettings).GetField("m_SupportedLanguages", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(languages, new List<LanguageSettings.Language>
        {
            new LanguageSettings.Language { Lang = SystemLanguage.English, Path = "English", SreID = "English", Sre = "en", CultureName = "en-US" },
            new LanguageSettings.Language { Lang = SystemLanguage.Russian, Path = "Russian", SreID = "Русский", Sre = "ru", CultureName = "ru-RU" }
        });

        var chapter = ScriptableObject.CreateInstance<ChapterSettings>();
        chapter.Scenes[ChapterSettings.SceneTypes.MainMenu] = "MainMenu";
        chapter.Scenes[ChapterSettings.SceneTypes.Cutscene] = "Cutscene";
        chapter.Scenes[ChapterSettings.SceneTypes.Game] = "Game";
        ScriptableObject.CreateInstance<ChaptersSettings>().Settings[ChaptersSettings.Chapters.Base] = chapter;
        ScriptableObject.CreateInstance<GameSettings>();
        ScriptableObject.CreateInstance<ServicesSettings>();

        foreach (var name in new[] { "ChinaSteamLocalizationSettings", "WeGameLocalizationSettings" })
        {
            var settings = ScriptableObject.CreateInstance<LocalizationSettings>();
            settings.name = name;
            settings.WindowTitle = "$1";
            settings.LoadNotice = "$2";
            settings.LogoId = "store";
        }
    }

    /// <summary>
    /// The first scene: every object is built inactive, given its serialized values, then
    /// activated, as a scene load does.
    /// </summary>
    private static LogoController BuildFirstScene()
    {
        var localization = Add<Localization>(new GameObject("Localization"));
        localization.m_Settings = BalanceSingleton<LanguageSettings>.instance;

        var saveLoad = Add<SaveLoadController>(new GameObject("SaveLoadController"));
        saveLoad.SoundMixer = new AudioMixer();
        saveLoad.EnvironmentMixer = new AudioMixer();
        saveLoad.MusicMixer = new AudioMixer();
        saveLoad.GameSettings = BalanceSingleton<GameSettings>.instance;
        saveLoad.LoadScreen = Add<LoadingScreen>(Child(saveLoad.gameObject, "LoadScreen"));
        saveLoad.LoadScreen.Progress = Add<Image>(Child(saveLoad.LoadScreen.gameObject, "Progress"));
        saveLoad.LoadScreen.gameObject.SetActive(false);
        saveLoad.AutoSave = Child(saveLoad.gameObject, "AutoSave");
        Add<Animator>(Child(saveLoad.AutoSave, "Icon"));

        var logos = Add<LogoController>(new GameObject("LogoController"));
        logos.LoadNotice = Child(logos.gameObject, "LoadNotice");
        Add<Animator>(logos.LoadNotice).enabled = false;
        logos.LoadNoticeText = Add<LocalizedText>(Child(logos.LoadNotice, "Text"));
        logos.Logos = new[]
        {
            new LogoController.LogoById { Logo = Child(logos.gameObject, "StudioLogo") },
            new LogoController.LogoById { Id = "store", Logo = Child(logos.gameObject, "StoreLogo") }
        };
        logos.Logos.Modify(l => l.Logo.SetActive(false));

        foreach (var root in new[] { localization.gameObject, saveLoad.gameObject, logos.gameObject })
        {
            root.SetActive(true);
        }
        return logos;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    private static T Add<T>(GameObject go) where T : Component
    {
        if (go.transform.parent == null)
        {
            go.SetActive(false);
        }
        return go.AddComponent<T>();
    }
}
