/*
 * Gathers the state of every save handler in the loaded scenes, grabs a screenshot and hands both
 * to a background SaveThread, which writes the files. Loading lists the .bin metadata files, first
 * pulling cloud copies once, loads the game scene and then gives each handler back the queue
 * stored under its UID. Handlers and their component savers are matched by HandlerID, and
 * component data uses the "Components" prefix. The save state field links the writer thread to the
 * controller's per-frame polling. UserSettings keeps the option values in a JSON file kept apart
 * from the saves.
 */
using AssetBundles;
using FullSerializer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

// Класс создает список учитываемых объектов - мементо. После провеки сериализует их,
// сохраняет картинку, сериализует и сохраняет сохранение.
public static class SaveLoadManager
{

    #region PROPERTIES
    /// <summary>
    /// The root for settings, saves and old saves is the user's Documents folder plus the company
    /// and product names.
    /// </summary>
    private static string m_PersonalPath = Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments)
       + "/" + Application.companyName + "/" + Application.productName;

    private static string m_Path = m_PersonalPath + "/Saves/";
    private static string m_PathOld = m_PersonalPath + "/OldSaves/";

    private static string m_GameSettingsFile = m_PersonalPath + "/GameSettings.ini";

    /// <summary>
    /// Created with the class, so the writer thread starts the first time the manager is touched.
    /// </summary>
    private static SaveThread m_SaveThread = new SaveThread();
    private static SaveStates m_SaveState = SaveStates.NotStarted;

    private static readonly int m_TextureWidth = 512;

    private static readonly string m_ComponentsPrefix = "Components";

    private static bool s_CloudSavesChecked = false;
    #endregion

    /// <summary>
    /// Expects a UniqueId component on the object. That is why the handlers shown here require one.
    /// </summary>
    public static string GetUID(this GameObject _object)
    {
        var cid = _object.GetComponent<UniqueId>();
        return cid.UID;
    }

    public static void Handle(this SaveLoadHandler handler)
    {
    }

    /// <summary>
    /// Ищет все UID в сцене и возвращает их
    /// </summary>
    private static IEnumerable<SaveLoadHandler> GetHandlers()
    {
        // The EndGameController is always added to the handler list even when inactive; if absent,
        // that is logged and the other handlers go on.
        var endGameController = GameObject.FindObjectOfType<EndGameController>();
        if (!endGameController)
        {
            Debug.LogError("EndGameController not found!");
        }
        // FindObjectsOfTypeAll also returns inactive objects. The rootCount filter keeps only
        // those in a scene that has root objects. Distinct removes the EndGameController when it
        // was already found as a handler, and the null filter drops it when it is absent.
        return Resources.FindObjectsOfTypeAll<MonoBehaviour>()
            .Where(b => (b is SaveLoadHandler) && b.gameObject.scene.rootCount > 0)
            .Select(b => b as SaveLoadHandler).Append(endGameController)
            .Where(h => h != null)
            .Distinct();
    }

    /// <summary>
    /// A settings store kept in memory. SetValue changes it only in memory, and Save has to be
    /// called to write the file.
    /// </summary>
    public static class UserSettings
    {
        static Dictionary<string, object> gameSettings = new Dictionary<string, object>();

        public static void SetValue<T>(string name, T value)
        {
            gameSettings[name] = value;
        }

        /// <summary>
        /// Casts the stored object directly to T, so a stored value of another type throws instead
        /// of returning the default.
        /// </summary>
        public static T GetValue<T>(string name, T defaultValue = default(T))
        {
            object value;
            if(gameSettings.TryGetValue(name, out value))
            {
                return (T)value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Creating the Saves folder also creates its parent, which holds GameSettings.ini.
        /// </summary>
        public static void Save()
        {
            if (!Directory.Exists(m_Path))
            {
                Directory.CreateDirectory(m_Path);
            }

            StreamWriter writer = new StreamWriter(m_GameSettingsFile);
            fsData data;
            fsSerializer serializer = new fsSerializer();
            serializer.TrySerialize(gameSettings, out data);
            fsJsonPrinter.CompressedJson(data, writer);
            writer.Close();
        }

        /// <summary>
        /// When no file exists, the values already in memory stay, and each GetValue returns its
        /// default.
        /// </summary>
        public static void Load()
        {
            if (File.Exists(m_GameSettingsFile))
            {
                fsData data = fsJsonParser.Parse(File.ReadAllText(m_GameSettingsFile));
                fsSerializer serializer = new fsSerializer();
                serializer.TryDeserialize(data, ref gameSettings);
            }
        }
    }

    /// <summary>
    /// Складывает все в поток в определенном формате и сохраняет в файл
    /// </summary>
	public static IEnumerator Save()
    {
        // Set before any work, so the writer thread's Finished state marks the end of this save.
        m_SaveState = SaveStates.InProgress;

        // Keys are handler UIDs. Each handler gets back the queue it filled, so its OnLoad has to
        // dequeue in the same order its OnSave enqueued.
        var values = new Dictionary<string, Queue<object>>();

        var handlers = GetHandlers().ToList();
        foreach (var h in handlers)
        {
            var data = new Queue<object>();
            h.OnSave(data);
            if (h is MonoBehaviour)
            {
                SaveLoadComponents componentsSave = (h as MonoBehaviour).GetComponent<SaveLoadComponents>();
                // A duplicate UID keeps the first handler's component data too.
                if (componentsSave && !values.ContainsKey(h.HandlerID()))
                {
                    var componentsData = new Queue<object>();
                    componentsSave.OnSave(componentsData);
                    values.Add(m_ComponentsPrefix + h.HandlerID(), componentsData);
                }
            }

            // When two handlers share a UID, the error is logged and the later one's data is
            // dropped. The first one stays in the dictionary.
            if (values.ContainsKey(h.HandlerID()))
                Debug.LogError("Handler " + (handlers.FirstOrDefault(hh => hh.HandlerID() == h.HandlerID()) as MonoBehaviour).GetFullName() + " and handler " + (h as MonoBehaviour).GetFullName() + " has the same UID");
            else
                values.Add(h.HandlerID(), data);
        }

        // ReadPixels has to wait until the frame has finished rendering, or it captures an
        // unfinished image.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // Read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        // The capture is scaled using the 512 value and encoded as JPG. The full-size texture is
        // then destroyed, since only the bytes are kept.
        byte[] screenshot = tex.ScaleToSize(m_TextureWidth).EncodeToJPG();
        GameObject.Destroy(tex);

        // SavePath has no extension, and RunTask adds ".bin" and ".data". SaveName is the active
        // quest, which is also how RunTask finds a slot to overwrite.
        var task = new SaveThread.SaveTask
        {
            SavePath = m_Path + Guid.NewGuid(),
            SaveName = QuestManager.ActiveQuest,
            Objects = values,
            Screenshot = screenshot,
            Mode = BalanceSingleton<GameSettings>.instance.CURRENT_MODE
        };

        // The coroutine ends without waiting, and the file writing goes on in the background
        // thread.
        m_SaveThread.AddTask(task);
        yield return null;
    }

    public static void SaveComplete()
    {
        m_SaveState = SaveStates.Finished;
    }

    /// <summary>
    /// Reading Finished also resets it to NotStarted, so one finished save gives true once.
    /// </summary>
    public static bool IsSaveFinished()
    {
        if (m_SaveState == SaveStates.Finished)
        {
            m_SaveState = SaveStates.NotStarted;
            return true;
        }

        return false;
    }

    #region Load

    /// <summary>
    /// Only saves of the current chapter are returned, newest first, which is why index 0 serves as
    /// the autosave.
    /// </summary>
    public static SaveLoadData[] GetSaves()
    {
        return GetSaves(BalanceSingleton<ChaptersSettings>.instance.CurrentChapter);
    }

    public static SaveLoadData[] GetSaves(ChaptersSettings.Chapters chapter)
    {
        return GetSavesData().Where(data => data.chapter == chapter).ToArray();
    }

    private enum SaveStates
    {
        NotStarted,
        InProgress,
        Finished
    }

    /// <summary>
    /// Runs at most once per session. The flag is set even when there is no cloud controller, so
    /// later listings skip the check.
    /// </summary>
    private static void CheckCloudSaves()
    {
        if (!s_CloudSavesChecked)
        {
            if (ServicesController.IsCloudSavesController())
            {
                if (!Directory.Exists(m_Path))
                {
                    Directory.CreateDirectory(m_Path);
                }

                var cloudSaves = ServicesController.GetCloudSavesController();
                var files = cloudSaves.ListFiles();
                foreach (var file in files)
                {
                    var filePath = Path.Combine(m_PersonalPath, file);
                    // A cloud name that resolves outside the personal folder, for example through
                    // "..", is skipped and never written.
                    if (!IsInsideFolder(filePath, m_PersonalPath))
                    {
                        Debug.LogError("Cloud save file is outside the saves folder: " + file);
                        continue;
                    }
                    var data = cloudSaves.ReadFile(file);
                    if (data != null)
                    {
                        File.WriteAllBytes(filePath, data);
                    }
                }
            }
            // Cloud files are written over local files with the same name before the folder is
            // listed.
            s_CloudSavesChecked = true;
        }
    }

    private static bool IsInsideFolder(string path, string folder)
    {
        // The trailing separator stops a sibling such as "Game2" from matching the folder "Game".
        // The match ignores case.
        string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Находит файлы в папке с сохранениями и десериализует из них метаданные.
    /// </summary>
    private static IEnumerable<SaveLoadData> GetSavesData()
    {
        // Lists the .bin files and keeps the valid ones. It then moves each .save or .jpg file
        // that no valid save points to into OldSaves, without overwriting a file already there.
        CheckCloudSaves();
        List<SaveLoadData> saves = new List<SaveLoadData>();

        if (Directory.Exists(m_Path))
        {
            Directory.GetFiles(m_Path, "*.bin").Modify(f =>
            {
                SaveLoadData data = new SaveLoadData(f);
                if (data.Valid)
                {
                    saves.Add(data);
                }
            });

            var files = Directory.GetFiles(m_Path).Where(f => (f.EndsWith(".save") || f.EndsWith(".jpg")) && saves.FirstOrDefault(d => d.path == f || d.file == f) == null).ToArray();
            if (files.Length > 0)
            {
                if (!Directory.Exists(m_PathOld))
                {
                    Directory.CreateDirectory(m_PathOld);
                }
                files.Modify(f =>
                {
                    string newF = m_PathOld + Path.GetFileName(f);

                    if (File.Exists(f) && !File.Exists(newF))
                        File.Move(f, newF);
                });
            }
        }

        // Sorted by the stored time, newest first.
        return saves.OrderByDescending(d => d.dateTime.FromUtcBinary());
    }

    /// <summary>
    /// Throws on an empty list when the current chapter has no saves.
    /// </summary>
    public static IEnumerator LoadAsyncAutosave(Action<AsyncSceneLoadOperation> progressCallback = null, Action finishCallback = null)
    {
        return LoadAsync(GetSaves()[0], progressCallback, finishCallback);
    }

    /// <summary>
    /// Загружает сохранение.
    /// </summary>
    public static IEnumerator LoadAsync(SaveLoadData meta, Action<AsyncSceneLoadOperation> progressCallback = null, Action finishCallback = null)
    {
        // If the data file is missing nothing loads; finishCallback still runs, so the load
        // screen closes.
        if (File.Exists(meta.file))
        {
            // The global version and mode are set before the scene loads, so later saves carry the
            // loaded save's version and mode.
            SaveLoadData.VERSION = meta.version;
            BalanceSingleton<GameSettings>.instance.CURRENT_MODE = meta.mode;

            //asynchronously load game scene
            var res = BalanceSingleton<ChaptersSettings>.instance.CurrentSettings.LoadSceneAsync(ChapterSettings.SceneTypes.Game);

            while (!res.isDone)
            {
                if (progressCallback != null)
                    progressCallback(res);
                yield return new YieldInstruction();
            }

            // The data file is read only after the game scene has finished loading, so GetHandlers
            // finds the new scene's objects.
            var values = new Dictionary<string, Queue<object>>();

            //Deserialize saved data
            fsData data = fsJsonParser.Parse(File.ReadAllText(meta.file));
            fsSerializer serializer = new fsSerializer();
            serializer.TryDeserialize(data, ref values);

            //apply loaded data to scene items
            foreach (var h in GetHandlers())
            {
                // A handler with no entry keeps its scene state, and an error is logged. Component
                // data is applied only when the handler's own entry exists.
                if (values.ContainsKey(h.HandlerID()))
                {
                    h.OnLoad(values[h.HandlerID()]);
                    if (h is MonoBehaviour)
                    {
                        var componentsSave = (h as MonoBehaviour).GetComponent<SaveLoadComponents>();
                        var componentsHandlerId = m_ComponentsPrefix + h.HandlerID();
                        if (componentsSave && values.ContainsKey(componentsHandlerId))
                            componentsSave.OnLoad(values[componentsHandlerId]);
                    }
                }
                else Debug.LogError("Handler " + h + " have no save.");
            }
        }

        if (finishCallback != null)
            finishCallback();
        yield break;
    }
    #endregion
}
