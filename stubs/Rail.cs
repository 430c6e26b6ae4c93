// Stand-in for the Rail SDK (sign-in, store and cloud service): plain C#, no client. The launch
// check always says a restart is needed. Storage keeps real files under rail_api.StorageFolder.
// Async calls raise their events at once to the registered callbacks. One DLC (rail_api.DlcId),
// not owned or installed until a test calls SetDlcOwned/SetDlcInstalled. Stored achievement ids
// and shown store windows are kept in public lists. RailFinalize clears the callbacks and that
// state (the files stay).
using System;
using System.Collections.Generic;
using System.IO;

namespace rail
{
    public enum RailResult { kSuccess = 0, kFailure = 1 }
    public enum EnumRailStoreType { kRailStoreTypeUniverseHome }

    public enum RAILEventID
    {
        kRailEventAchievementPlayerAchievementReceived,
        kRailEventAchievementPlayerAchievementStored,
        kRailEventDlcCheckAllDlcsStateReadyResult,
        kRailEventDlcInstallProgress
    }

    public class EventBase { public RailResult result; }
    public class PlayerAchievementStored : EventBase { public string achievement_name; public uint current_progress, max_progress; }
    public class RailDlcInstallProgress { public uint progress; }
    public class DlcInstallProgress : EventBase { public RailDlcInstallProgress progress = new RailDlcInstallProgress(); }
    public class RailGameID { public ulong id_; }
    public class RailID { public ulong id_; }
    public class RailDlcID { public ulong id_; }
    public class RailDlcInfo { public RailDlcID dlc_id = new RailDlcID(); public string name; }
    public class RailStoreOptions { public EnumRailStoreType store_type; }

    public delegate void RailEventCallBackHandler(RAILEventID eventId, EventBase data);

    public class RailCallBackHelper
    {
        internal static List<KeyValuePair<RAILEventID, RailEventCallBackHandler>> s_Callbacks = new List<KeyValuePair<RAILEventID, RailEventCallBackHandler>>();

        public void RegisterCallback(RAILEventID eventId, RailEventCallBackHandler handler)
        {
            s_Callbacks.Add(new KeyValuePair<RAILEventID, RailEventCallBackHandler>(eventId, handler));
        }

        public void UnregisterAllCallback() { s_Callbacks.Clear(); }

        internal static void Raise(RAILEventID eventId, EventBase data)
        {
            foreach (var pair in s_Callbacks.ToArray())
            {
                if (pair.Key == eventId)
                {
                    pair.Value(eventId, data);
                }
            }
        }
    }

    public static class rail_api
    {
        public const ulong DlcId = 2000201UL;
        public const string DlcName = "DLC";
        public static readonly string StorageFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "rail", "storage");
        public static List<string> StoredAchievements = new List<string>();
        public static List<ulong> ShownStoreWindows = new List<ulong>();
        internal static bool s_Owned, s_Installed;

        public static void SetDlcOwned(bool owned) { s_Owned = owned; }
        public static void SetDlcInstalled(bool installed) { s_Installed = installed; }
        public static bool RailNeedRestartAppForCheckingEnvironment(RailGameID gameId, int argc, string[] argv) { return true; }
        public static bool RailInitialize() { return true; }
        public static IRailFactory RailFactory() { return new IRailFactory(); }

        public static void RailFinalize()
        {
            RailCallBackHelper.s_Callbacks.Clear();
            StoredAchievements.Clear();
            ShownStoreWindows.Clear();
            s_Owned = s_Installed = false;
        }
    }

    public class IRailFactory
    {
        public IRailStorageHelper RailStorageHelper() { return new IRailStorageHelper(); }
        public IRailAchievementHelper RailAchievementHelper() { return new IRailAchievementHelper(); }
        public IRailDlcHelper RailDlcHelper() { return new IRailDlcHelper(); }
        public IRailFloatingWindow RailFloatingWindow() { return new IRailFloatingWindow(); }
    }

    public class IRailStorageHelper
    {
        private static string FullPath(string name) { return Path.Combine(rail_api.StorageFolder, name.Replace('\\', '/').TrimStart('/')); }

        // Names are relative to the storage folder, with '/' between folders.
        public void ListFiles(List<string> names)
        {
            string root = rail_api.StorageFolder;
            if (Directory.Exists(root))
            {
                foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                {
                    names.Add(Path.GetRelativePath(root, file).Replace('\\', '/'));
                }
            }
        }

        public bool IsFileExist(string name) { return File.Exists(FullPath(name)); }
        public IRailFile OpenFile(string name) { return IsFileExist(name) ? new IRailFile(FullPath(name), FileMode.Open) : null; }
        public IRailFile CreateFile(string name) { return new IRailFile(FullPath(name), FileMode.Create); }
    }

    public class IRailFile
    {
        private FileStream m_Stream;

        internal IRailFile(string path, FileMode mode)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            m_Stream = new FileStream(path, mode, FileAccess.ReadWrite);
        }

        // A write ends the file, so rewriting an opened file leaves no old tail.
        public void Write(byte[] buffer, uint size)
        {
            m_Stream.Write(buffer, 0, (int)size);
            m_Stream.SetLength(m_Stream.Position);
        }

        public uint Read(byte[] buffer, uint size) { return (uint)m_Stream.Read(buffer, 0, (int)size); }

        public uint GetSize() { return (uint)m_Stream.Length; }
        public void Close() { m_Stream.Dispose(); }
        public void Release() { Close(); }
    }

    public class IRailAchievementHelper
    {
        /// <summary>
        /// The player id is ignored; each call gives a fresh object with no made ids.
        /// </summary>
        public IRailPlayerAchievement CreatePlayerAchievement(RailID player) { return new IRailPlayerAchievement(); }
    }

    public class IRailPlayerAchievement
    {
        private List<string> m_Made = new List<string>();

        public void AsyncRequestAchievement(string userData)
        {
            // Always succeeds: result stays kSuccess, the default, unlike the SDK, which can
            // report failure.
            RailCallBackHelper.Raise(RAILEventID.kRailEventAchievementPlayerAchievementReceived, new EventBase());
        }

        // Made ids wait for AsyncStoreAchievement, which stores them with one event each.
        public void MakeAchievement(string name) { m_Made.Add(name); }
        public void ResetAllAchievements() { rail_api.StoredAchievements.Clear(); }
        public void Release() { m_Made.Clear(); }

        public void AsyncStoreAchievement(string userData)
        {
            var made = new List<string>(m_Made);
            m_Made.Clear();
            foreach (var name in made)
            {
                rail_api.StoredAchievements.Add(name);
                var data = new PlayerAchievementStored() { achievement_name = name, current_progress = 1, max_progress = 1 };
                RailCallBackHelper.Raise(RAILEventID.kRailEventAchievementPlayerAchievementStored, data);
            }
        }
    }

    public class IRailDlcHelper
    {
        public void AsyncCheckAllDlcsStateReady(string userData)
        {
            RailCallBackHelper.Raise(RAILEventID.kRailEventDlcCheckAllDlcsStateReadyResult, new EventBase());
        }

        public bool GetDlcInfo(uint index, RailDlcInfo info)
        {
            if (index != 0)
            {
                return false;
            }
            info.dlc_id = new RailDlcID() { id_ = rail_api.DlcId };
            info.name = rail_api.DlcName;
            return true;
        }

        public bool IsOwnedDlc(RailDlcID id) { return id.id_ == rail_api.DlcId && rail_api.s_Owned; }
        public bool IsDlcInstalled(RailDlcID id) { return id.id_ == rail_api.DlcId && rail_api.s_Installed; }

        // Sends progress 25, 50, 75 and 100, then the DLC is installed.
        public void AsyncInstallDlc(RailDlcID id, string userData)
        {
            if (id.id_ != rail_api.DlcId)
            {
                return;
            }
            for (uint progress = 25; progress <= 100; progress += 25)
            {
                var data = new DlcInstallProgress();
                data.progress.progress = progress;
                RailCallBackHelper.Raise(RAILEventID.kRailEventDlcInstallProgress, data);
            }
            rail_api.s_Installed = true;
        }
    }

    public class IRailFloatingWindow
    {
        public void AsyncShowStoreWindow(ulong id, RailStoreOptions options, string userData) { rail_api.ShownStoreWindows.Add(id); }
    }
}
