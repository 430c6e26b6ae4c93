/*
 * Writes saves on one background thread that waits on a queue of tasks, so the main thread does
 * not wait on file work. AddTask queues a task and wakes the thread. The thread takes all pending
 * tasks, writes each one outside the lock, and only reports completion to SaveLoadManager when no
 * new task arrived meanwhile. Each task becomes a BinaryFormatter meta file and a JSON data file.
 * Both are also sent to the cloud controller when there is one.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using FullSerializer;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SaveThread
{
    public struct SaveTask
    {
        public string SavePath;
        public string SaveName;
        public Dictionary<string, Queue<object>> Objects;
        public byte[] Screenshot;
        public int Mode;
    }

    public SaveThread()
    {
        Thread newThread = new Thread(ThreadBody);
        // The writer waits for tasks for as long as the game runs and does not keep it from quitting.
        newThread.IsBackground = true;
        newThread.Start();
        m_CloudController = ServicesController.GetCloudSavesController();
    }

    private ICloudSavesController m_CloudController;

    /// <summary>
    /// m_Tasks is shared with the main thread and only used under its own lock. m_SavedTasks is
    /// used only by the writer thread.
    /// </summary>
    private Queue<SaveTask> m_Tasks = new Queue<SaveTask>();
    private Queue<SaveTask> m_SavedTasks = new Queue<SaveTask>();
    private fsSerializer m_Serializer = new fsSerializer();

    /// <summary>
    /// The Pulse wakes the writer if it is waiting. Because the count check and the Wait happen
    /// under the same lock, a task added in between still gets seen.
    /// </summary>
    public void AddTask(SaveTask task)
    {
        lock (m_Tasks)
        {
            m_Tasks.Enqueue(task);
            Monitor.Pulse(m_Tasks);
        }
    }

    private void ThreadBody()
    {
        while (true)
        {
            lock (m_Tasks)
            {
                // Pending tasks are moved out under the lock, so AddTask does not block while
                // files are written.
                for (int i = 0, q = m_Tasks.Count; i < q; i++)
                {
                    m_SavedTasks.Enqueue(m_Tasks.Dequeue());
                }
            }

            while (m_SavedTasks.Count > 0)
            {
                RunTask(m_SavedTasks.Dequeue());
            }

            // Completion is reported only when nothing was queued during the writes. Otherwise the
            // loop runs again without waiting.
            lock (m_Tasks)
            {
                if (m_Tasks.Count == 0)
                {
                    SaveLoadManager.SaveComplete();
                    Monitor.Wait(m_Tasks);
                }
            }
        }
    }

    private void RunTask(SaveTask task)
    {
        string savePath = Path.GetDirectoryName(task.SavePath);
        if (!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
        }

        var saves = SaveLoadManager.GetSaves();
        // A save with the same quest name and mode is overwritten in place by reusing its .bin and
        // data paths. So there is one slot per quest and mode, and a new GUID is only used when no
        // such save exists.
        SaveLoadData oldSave = saves.FirstOrDefault(s => s.name == task.SaveName && s.mode == task.Mode);
        string oldSavePath = oldSave != null ? oldSave.path : task.SavePath + ".bin";
        string oldFilePath = oldSave != null ? oldSave.file : task.SavePath + ".data";

        // Data that cannot be serialized writes no save at all.
        fsData data;
        if (!m_Serializer.TrySerialize(task.Objects, out data).Succeeded)
        {
            Debug.LogError("Save data not serialized: " + task.SaveName);
            return;
        }

        SaveLoadData saveMeta = new SaveLoadData(task.SaveName, oldFilePath, task.Screenshot, task.Mode, BalanceSingleton<ChaptersSettings>.instance.CurrentChapter);
        BinaryFormatter bsaveMeta = new BinaryFormatter();
        // The meta is written before the data file. GetMeta stores the data file's path in it.
        using (FileStream outSaveMeta = File.Create(oldSavePath))
        {
            bsaveMeta.Serialize(outSaveMeta, saveMeta.GetMeta());
        }

        using (StreamWriter outSaveData = new StreamWriter(oldFilePath))
        {
            fsJsonPrinter.CompressedJson(data, outSaveData);
        }

        if (m_CloudController != null)
        {
            // The cloud name is the save folder's own name plus the file name, for example
            // "Saves/x.bin". CheckCloudSaves later joins that name with the personal folder, so
            // the file comes back into the Saves folder.
            var dirName = Path.GetFileName(Path.GetDirectoryName(task.SavePath));
            var cloudPathMeta = Path.GetFileName(oldSavePath);
            var cloudPathData = Path.GetFileName(oldFilePath);
            m_CloudController.WriteFile(Path.Combine(dirName, cloudPathMeta), File.ReadAllBytes(oldSavePath));
            m_CloudController.WriteFile(Path.Combine(dirName, cloudPathData), File.ReadAllBytes(oldFilePath));
        }
    }
}
