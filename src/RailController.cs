/*
 * Connects the game to the Rail SDK for achievements, cloud files, one DLC and the window title.
 * The first instance runs Init, which may quit the application, collects the SDK helpers,
 * registers one handler for achievement and DLC events, and starts asynchronous requests whose
 * results OnRailEvent stores. DLC methods use the DLC info cached from that event and return false
 * or do nothing until it arrives. The window title follows localization changes through user32,
 * and ServiceFinalize releases the SDK on quit.
 */
using rail;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class RailController : MonoBehaviour, IAchievementsController, ICloudSavesController, IDlcController, IFinalizableServiceController, ILocalizationController, IServiceController
{
    private const uint DEBUG_GAME_ID = 2000010U;
    private const uint GAME_ID = 2000200U;

    private static RailController s_Instance;

    private IRailFactory m_Factory;

    private IRailStorageHelper m_Storage;
    private IRailAchievementHelper m_Achievements;
    private IRailPlayerAchievement m_PlayerAchievements;
    private IRailDlcHelper m_DlcHelper;
    private IRailFloatingWindow m_FloatingWindow;

    private IntPtr m_Window;
    public LocalizationSettings LocalizationSettings { get; private set; }
    public bool LoadNotice { get { return true; } }

    /// <summary>
    /// Holds the event registrations that ServiceFinalize removes.
    /// </summary>
    private RailCallBackHelper m_Callbacks = new RailCallBackHelper();
    /// <summary>
    /// Last install progress reported by the SDK, returned unchanged by GetDlcDownloadProgress.
    /// </summary>
    private uint m_DlcDownloadProgress;
    /// <summary>
    /// Info of the DLC at index 0, stored when the DLC state check succeeds; it stays null until
    /// then and serves every chapter.
    /// </summary>
    private RailDlcInfo m_DlcInfo;
    private ServicesSettings m_Settings;

    public static RailController Instance
    {
        get
        {
            return s_Instance ?? (s_Instance = new GameObject("RailController").AddComponent<RailController>());
        }
    }

    private void Start()
    {
        if (s_Instance != null && s_Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            s_Instance = this;
            DontDestroyOnLoad(gameObject);

            Init();
            LocalizationSettings = BalanceObject.Find<LocalizationSettings>("WeGameLocalizationSettings");
            m_Window = FindWindow(null, "Beholder");
            // Subscribing keeps the title in step with language changes; the direct call sets it
            // for the current language.
            Localization.OnLocalizationChange += ChangeTitle;
            ChangeTitle();

            m_Settings = BalanceSingleton<ServicesSettings>.instance;
        }
    }

    [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
    private static extern bool SetWindowTextW(IntPtr hWnd, string lpString);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    private void ChangeTitle()
    {
        SetWindowTextW(m_Window, LC.T(LocalizationSettings.WindowTitle, false));
    }

    private void OnApplicationQuit()
    {
        // Releases the SDK when the application quits; ServicesController.FinalizeService also
        // reaches this method.
        ServiceFinalize();
    }

    private void Update()
    {
        if (Debug.isDebugBuild)
        {
            if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.R))
            {
                Debug.Log("Try reset Rail achievements!");
                // Debug builds only: Alt+R resets all of the player's achievements.
                m_PlayerAchievements.ResetAllAchievements();
            }
        }
    }

    private void Init()
    {
        RailGameID gameId = new RailGameID();
        gameId.id_ = GAME_ID;
        string[] args = System.Environment.GetCommandLineArgs();
        // The SDK decides from the game id and command line whether the game must restart to check
        // its environment; in that case the application is asked to quit.
        if (rail_api.RailNeedRestartAppForCheckingEnvironment(gameId, args.Length, args))
        {
            Application.Quit();
        }

        // If the SDK cannot start, the application is asked to quit and no helpers are created.
        if (!rail_api.RailInitialize())
        {
            Application.Quit();
            return;
        }

        m_Factory = rail_api.RailFactory();
        m_Storage = m_Factory.RailStorageHelper();
        m_Achievements = m_Factory.RailAchievementHelper();
        // Achievements are handled through the player object created with RailID 0.
        m_PlayerAchievements = m_Achievements.CreatePlayerAchievement(new RailID() { id_ = 0 });
        m_DlcHelper = m_Factory.RailDlcHelper();
        m_FloatingWindow = m_Factory.RailFloatingWindow();

        // All four events share OnRailEvent, which switches on the event id.
        m_Callbacks.RegisterCallback(RAILEventID.kRailEventAchievementPlayerAchievementReceived, OnRailEvent);
        m_Callbacks.RegisterCallback(RAILEventID.kRailEventAchievementPlayerAchievementStored, OnRailEvent);
        m_Callbacks.RegisterCallback(RAILEventID.kRailEventDlcCheckAllDlcsStateReadyResult, OnRailEvent);
        m_Callbacks.RegisterCallback(RAILEventID.kRailEventDlcInstallProgress, OnRailEvent);

        // Both requests answer asynchronously through OnRailEvent; the DLC check is what fills
        // m_DlcInfo.
        m_PlayerAchievements.AsyncRequestAchievement(string.Empty);
        m_DlcHelper.AsyncCheckAllDlcsStateReady(string.Empty);
    }

    private void OnRailEvent(RAILEventID id, EventBase data)
    {
        Debug.Log("OnRailEvent id = " + id + ", result = " + data.result);
        // Any failed event is logged and ignored, so a failed DLC check leaves m_DlcInfo as it
        // was.
        if (data.result != RailResult.kSuccess)
        {
            Debug.LogError("OnRailEvent error!");
            return;
        }
        // The achievement-received event has no case and only reaches the log above.
        switch (id)
        {
            case RAILEventID.kRailEventAchievementPlayerAchievementStored:
                PlayerAchievementStored detail = (PlayerAchievementStored)data;
                Debug.Log(string.Format("OnRailEvent achievement stored: name = {0}, progress = {1}, max progress = {2}", detail.achievement_name, detail.current_progress, detail.max_progress));
                break;
            case RAILEventID.kRailEventDlcCheckAllDlcsStateReadyResult:
                Debug.Log("OnRailEvent dlc state ready");
                RailDlcInfo dlcInfo = new RailDlcInfo();
                // Only the DLC at index 0 is read; if the read fails, the earlier info, if any, is
                // kept.
                bool success = m_DlcHelper.GetDlcInfo(0, dlcInfo);
                if (success)
                {
                    m_DlcInfo = dlcInfo;
                }
                Debug.Log(string.Format("OnRailEvent get dlc info: success={0}, name={1}", success, dlcInfo.name));
                break;
            case RAILEventID.kRailEventDlcInstallProgress:
                DlcInstallProgress installDetail = (DlcInstallProgress)data;
                // The value is stored without scaling, so its range is whatever the SDK reports.
                m_DlcDownloadProgress = installDetail.progress.progress;
                Debug.Log("OnRailEvent dlc install progress: " + m_DlcDownloadProgress);
                break;
        }
    }

    public void UnlockAchievement(string id)
    {
        // Splits on spaces like the other stores, so "A B" marks A and B and commits them in one
        // store call.
        UnlockAchievement(id.Split(' '));
    }

    public void UnlockAchievement(string[] ids)
    {
        ids.Modify(id =>
        {
            Debug.Log("Try unlock achievement: " + id);
            // MakeAchievement only marks the achievement; the single AsyncStoreAchievement after
            // the loop commits them all.
            m_PlayerAchievements.MakeAchievement(id);

            // A partner from AutoUnlockedMap is marked too when it differs from the id.
            var id2 = m_Settings.AutoUnlockedMap.GetValue(id);
            if (id2 != id)
            {
                Debug.Log("Try unlock achievement: " + id2);
                m_PlayerAchievements.MakeAchievement(id2);
            }
        });
        m_PlayerAchievements.AsyncStoreAchievement(String.Empty);
    }

    public IEnumerable<string> ListFiles()
    {
        var list = new List<string>();
        m_Storage.ListFiles(list);
        return list;
    }

    public void WriteFile(string path, byte[] content)
    {
        IRailFile file;
        // Existing files are opened and missing ones created, so the write always targets the
        // given path.
        if (m_Storage.IsFileExist(path))
        {
            file = m_Storage.OpenFile(path);
        }
        else
        {
            file = m_Storage.CreateFile(path);
        }
        // The whole array is written, then the file is closed and released.
        file.Write(content, (uint)content.Length);
        file.Close();
        file.Release();
    }

    public byte[] ReadFile(string path)
    {
        // A missing file returns null rather than an empty array.
        if (m_Storage.IsFileExist(path))
        {
            var file = m_Storage.OpenFile(path);
            // The buffer is sized from the file, so the whole content is read in one call.
            var size = file.GetSize();
            var content = new byte[size];
            file.Read(content, size);
            file.Close();
            file.Release();

            return content;
        }
        return null;
    }

    public void ServiceFinalize()
    {
        // Callbacks are removed before the player achievement is released and the SDK is
        // finalized.
        m_Callbacks.UnregisterAllCallback();
        m_PlayerAchievements.Release();
        rail_api.RailFinalize();
    }

    public bool IsDlcPurchased(ChaptersSettings.Chapters chapter)
    {
        // Every chapter is checked against the one cached DLC; the result is false until the DLC
        // check has succeeded.
        return (m_DlcInfo != null) && m_DlcHelper.IsOwnedDlc(m_DlcInfo.dlc_id);
    }

    public bool IsDlcInstalled(ChaptersSettings.Chapters chapter)
    {
        return (m_DlcInfo != null) && m_DlcHelper.IsDlcInstalled(m_DlcInfo.dlc_id);
    }

    public void InstallDlc(ChaptersSettings.Chapters chapter)
    {
        if (m_DlcInfo == null)
        {
            return;
        }
        // Progress then arrives as install-progress events, which GetDlcDownloadProgress returns.
        m_DlcHelper.AsyncInstallDlc(m_DlcInfo.dlc_id, string.Empty);
    }

    public float GetDlcDownloadProgress(ChaptersSettings.Chapters chapter)
    {
        return m_DlcDownloadProgress;
    }

    public void PurchaseDlc(ChaptersSettings.Chapters chapter)
    {
        if (m_DlcInfo == null)
        {
            return;
        }
        // Opens the SDK store window for the cached DLC's id.
        m_FloatingWindow.AsyncShowStoreWindow(m_DlcInfo.dlc_id.id_, new RailStoreOptions() { store_type = EnumRailStoreType.kRailStoreTypeUniverseHome }, string.Empty);
    }
}
