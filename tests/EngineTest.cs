using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh player: no objects, the example's paths, and the log collected.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected static readonly string Home = Path.Combine(Path.GetTempPath(), "program-tests-" + Environment.ProcessId);
    protected readonly List<string> Logs = new List<string>();

    static EngineTest()
    {
        // Saves go under Documents, which must exist before the save code is first touched.
        Directory.CreateDirectory(Path.Combine(Home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", Home);
    }

    protected EngineTest()
    {
        Host.Reset();
        Application.productName = "Test Game";
        Application.companyName = "Test Studio";
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Application.systemLanguage = SystemLanguage.English;
        Debug.isDebugBuild = false;
        Time.deltaTime = 0.02f;
        Application.logMessageReceived += OnLog;
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= OnLog;
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        lock (Logs) Logs.Add(condition);
    }

    protected bool Logged(string text)
    {
        lock (Logs) return Logs.Exists(l => l.Contains(text));
    }

    /// <summary>
    /// The save code as a fresh player process has it, with that store controller: its statics
    /// set up again (an initializer does not run twice through TypeInitializer.Invoke, so its code
    /// is called through its pointer).
    /// </summary>
    protected static void FreshStart(IServiceController controller)
    {
        ServicesController.s_controller = controller;
        foreach (var type in new[] { typeof(SaveLoadManager), typeof(SaveLoadManager.UserSettings) })
            ((Action)Activator.CreateInstance(typeof(Action), null, type.TypeInitializer.MethodHandle.GetFunctionPointer()))();
        typeof(SaveLoadManager).GetField("s_CloudSavesChecked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    /// <summary>
    /// Adds the component with its serialized values set before Awake, as a scene load does.
    /// </summary>
    protected static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        var active = go.activeSelf;
        go.SetActive(false);
        var c = go.AddComponent<T>();
        if (setup != null) setup(c);
        go.SetActive(active);
        return c;
    }

    protected static T Add<T>(string name, Action<T> setup = null) where T : Component
    {
        return Add(new GameObject(name), setup);
    }

    protected static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    protected static T Asset<T>(string name = "") where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    /// <summary>
    /// The language asset as the engine loads it: its private list filled.
    /// </summary>
    protected static LanguageSettings Languages(params SystemLanguage[] languages)
    {
        var settings = Asset<LanguageSettings>("LanguageSettings");
        var list = new List<LanguageSettings.Language>();
        foreach (var l in languages)
        {
            list.Add(new LanguageSettings.Language { Lang = l, Path = l.ToString(), SreID = l.ToString(), Sre = l.ToString().Substring(0, 2).ToLowerInvariant() });
        }
        typeof(LanguageSettings).GetField("m_SupportedLanguages", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(settings, list);
        return settings;
    }

    protected static Localization Localization(params SystemLanguage[] languages)
    {
        return Add<Localization>("Localization", l => l.m_Settings = Languages(languages.Length == 0 ? new[] { SystemLanguage.English, SystemLanguage.Russian } : languages));
    }

    /// <summary>
    /// The chapter assets with the three scene types registered under their names.
    /// </summary>
    protected static ChaptersSettings Chapters(Action menu = null, Action cutscene = null, Action game = null)
    {
        var chapter = Asset<ChapterSettings>();
        var scenes = new Dictionary<ChapterSettings.SceneTypes, Action> {
            { ChapterSettings.SceneTypes.MainMenu, menu }, { ChapterSettings.SceneTypes.Cutscene, cutscene }, { ChapterSettings.SceneTypes.Game, game } };
        foreach (var scene in scenes)
        {
            chapter.Scenes[scene.Key] = scene.Key.ToString();
            Host.RegisterScene(scene.Key.ToString(), scene.Value ?? delegate { });
        }
        var chapters = Asset<ChaptersSettings>();
        chapters.Settings[ChaptersSettings.Chapters.Base] = chapter;
        chapters.Settings[ChaptersSettings.Chapters.BlissfulSleep] = chapter;
        return chapters;
    }
}
