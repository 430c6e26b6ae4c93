/*
 * Keeps one controller alive across scenes that applies the stored user settings at startup and
 * starts saves, loads and scene switches as coroutines. Saving and loading are passed to
 * SaveLoadManager, while a loading screen is shown and the three audio mixers are muted. Update
 * polls the manager each frame and raises OnNewSave after the background writer reports that its
 * queued saves are done.
 */
using SmartLocalization;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

/// <summary>
/// Класс управляет сохранением и загрузкой сохранений, настройками громкости клавиш игры.
/// </summary>
public class SaveLoadController : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler, so Update can raise it with no subscribers and not hit a null
    /// delegate.
    /// </summary>
    public event Action OnNewSave = () => { };

    public static SaveLoadController instance;
    public LoadingScreen LoadScreen;
    public GameObject AutoSave;

    public AudioMixer SoundMixer;
    public AudioMixer EnvironmentMixer;
    public AudioMixer MusicMixer;
    private float m_SoundVolume;
    private float m_EnvironmentVolume;
    private float m_MusicVolume;

    private Animator[] m_AutoSaveAnimations;

    public GameSettings GameSettings;

    /// <summary>
    /// The first instance becomes the shared one and survives scene loads. Any later copy, such as
    /// one in a scene that is loaded again, destroys its own GameObject.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        ApplyGameSettings();
        // The Animator list is cached here, so Save must not run before Start has run.
        m_AutoSaveAnimations = AutoSave.GetComponentsInChildren<Animator>();
    }

    /// <summary>
    /// IsSaveFinished resets the manager's state when it returns true, so each finished save raises
    /// OnNewSave on one frame only.
    /// </summary>
    private void Update()
    {
        if (SaveLoadManager.IsSaveFinished())
        {
            OnNewSave();
        }
    }

    /// <summary>
    /// Replaces the mixers that ApplyGameSettings, ShowLoadScreen and HideLoadScreen set, for
    /// example after a scene that brings its own mixers.
    /// </summary>
    public void UpdateAudioMixers(AudioMixer music, AudioMixer sound, AudioMixer environment)
    {
        MusicMixer = music;
        SoundMixer = sound;
        EnvironmentMixer = environment;
    }

    /// <summary>
    /// Reads the settings file into SaveLoadManager.UserSettings and pushes each value to its
    /// engine system. Keys that are missing fall back to the defaults passed to GetValue.
    /// </summary>
    public void ApplyGameSettings()
    {
        SaveLoadManager.UserSettings.Load();

        // 14 is written straight to each mixer's exposed "Volume" parameter. It is only used when
        // the settings file has no volume entry.
        var defaultVolume = 14f;
        m_MusicVolume = SaveLoadManager.UserSettings.GetValue<float>("music_volume", defaultVolume);
        m_SoundVolume = SaveLoadManager.UserSettings.GetValue<float>("sound_volume", defaultVolume);
        m_EnvironmentVolume = SaveLoadManager.UserSettings.GetValue<float>("environment_volume", defaultVolume);
        // -1 means no language was stored, so the current localization is kept. Otherwise the
        // stored int is cast back to a SystemLanguage.
        int language = SaveLoadManager.UserSettings.GetValue<int>("localization", -1);
        var keys = SaveLoadManager.UserSettings.GetValue<System.Collections.Generic.Dictionary<KB.KeyTypes, KeyCode>>("keys", new System.Collections.Generic.Dictionary<KB.KeyTypes, KeyCode>());

        MusicMixer.SetFloat("Volume", m_MusicVolume);
        SoundMixer.SetFloat("Volume", m_SoundVolume);
        EnvironmentMixer.SetFloat("Volume", m_EnvironmentVolume);
        if (language > -1) BehaviourSingleton<Localization>.instance.ChangeLocalization((SystemLanguage)language);

        foreach (var kvp in keys)
        {
            KB.BindKey(kvp.Key, kvp.Value);
        }

        // -1 again means nothing is stored, and the quality level the engine started with stays.
        var qualityIndex = SaveLoadManager.UserSettings.GetValue<int>("quality", -1);
        if (qualityIndex != -1)
            QualitySettings.SetQualityLevel(qualityIndex);

        QualityManager.EnableVSync(SaveLoadManager.UserSettings.GetValue<bool>("vsync", false));
    }

    /// <summary>
    /// The coroutine collects the scene state and then queues the file write on the save thread.
    /// The "play" trigger shows the autosave indicator at once, before the write has finished.
    /// </summary>
    public void Save()
    {
        StartCoroutine(SaveLoadManager.Save());
        m_AutoSaveAnimations.Modify(a => a.SetTrigger("play"));
    }

    public void NewGame()
    {
        // A load sets VERSION to the loaded save's version, so a new game puts it back to the
        // newest one before any save is written.
        SaveLoadData.VERSION = SaveLoadData.LAST_VERSION;

        LoadSceneAsync(ChapterSettings.SceneTypes.Cutscene);
    }

    public void LoadSceneAsync(ChapterSettings.SceneTypes sceneType, Action callback = null)
    {
        StartCoroutine(LoadScene(sceneType, callback));
    }

    public void LoadSceneAsync(string sceneName)
    {
        StartCoroutine(LoadScene(sceneName));
    }

    /// <summary>
    /// Shows the loading screen, reports the scene's progress every frame until it is done, then
    /// runs the callback after the scene has loaded and before the screen and sound come back.
    /// </summary>
    private IEnumerator LoadScene(ChapterSettings.SceneTypes sceneType, Action callback)
    {
        ShowLoadScreen();
        var res = BalanceSingleton<ChaptersSettings>.instance.CurrentSettings.LoadSceneAsync(sceneType);

        while (!res.isDone)
        {
            LoadScreen.SetProgress(res.progress);
            yield return new YieldInstruction();
        }

        if (callback != null) callback();

        HideLoadScreen();
        yield break;
    }

    private IEnumerator LoadScene(string sceneName)
    {
        ShowLoadScreen();
        AsyncOperation res = SceneManager.LoadSceneAsync(sceneName);
        while (!res.isDone)
        {
            LoadScreen.SetProgress(res.progress);
            yield return new YieldInstruction();
        }
        HideLoadScreen();
    }

    /// <summary>
    /// The screen is shown here, before the manager's coroutine starts. The manager's finish
    /// callback hides it, and that callback runs even when the save's data file is missing.
    /// </summary>
    public void LoadAutoSave()
    {
        ShowLoadScreen();

        StartCoroutine(SaveLoadManager.LoadAsyncAutosave(operation => {
            LoadScreen.SetProgress(operation.progress);
        }, () =>
        {
            HideLoadScreen();
        }));
    }

    public void Load(SaveLoadData meta)
    {
        ShowLoadScreen();

        StartCoroutine(SaveLoadManager.LoadAsync(meta, operation => {
            LoadScreen.SetProgress(operation.progress);
        }, ()=>
        {
            HideLoadScreen();
        }));
    }

    /// <summary>
    /// Stores the current mixer volumes so that HideLoadScreen can restore them. A second call
    /// before HideLoadScreen would store the muted values instead.
    /// </summary>
    private void ShowLoadScreen()
    {
        MusicMixer.GetFloat("Volume", out m_MusicVolume);
        SoundMixer.GetFloat("Volume", out m_SoundVolume);
        EnvironmentMixer.GetFloat("Volume", out m_EnvironmentVolume);

        // -80 is the value each mixer is set to while the loading screen is up. It replaces the
        // volumes just stored.
        MusicMixer.SetFloat("Volume", -80);
        SoundMixer.SetFloat("Volume", -80);
        EnvironmentMixer.SetFloat("Volume", -80);

        LoadScreen.gameObject.SetActive(true);
    }

    /// <summary>
    /// Restores the volumes stored by the last ShowLoadScreen call and hides the screen, so each
    /// show has to be paired with one hide.
    /// </summary>
    private void HideLoadScreen()
    {
        MusicMixer.SetFloat("Volume", m_MusicVolume);
        SoundMixer.SetFloat("Volume", m_SoundVolume);
        EnvironmentMixer.SetFloat("Volume", m_EnvironmentVolume);

        LoadScreen.gameObject.SetActive(false);
    }
}
