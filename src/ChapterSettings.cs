/*
 * Maps each scene type of a chapter to a scene name and starts loading that scene. The engine's
 * load operation is wrapped so that callers read only its done flag and progress.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scenes of one chapter.
/// </summary>
public class ChapterSettings : BalanceObject {
    public enum SceneTypes {
        MainMenu,
        Cutscene,
        Game
    }

    public Dictionary<SceneTypes, string> Scenes = new Dictionary<SceneTypes, string>();

    public AsyncSceneLoadOperation LoadSceneAsync(SceneTypes sceneType) {
        // A scene type with no entry makes the indexer throw KeyNotFoundException.
        return new AsyncSceneLoadOperation(SceneManager.LoadSceneAsync(Scenes[sceneType]));
    }
}

public class AsyncSceneLoadOperation {
    private readonly AsyncOperation m_Operation;

    public AsyncSceneLoadOperation(AsyncOperation operation) {
        m_Operation = operation;
    }

    public bool isDone { get { return m_Operation.isDone; } }

    public float progress { get { return m_Operation.progress; } }
}
