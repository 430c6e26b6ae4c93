/*
 * Links the game to GOG Galaxy for achievements and one chapter's DLC. The first instance
 * initializes Galaxy, signs in and registers the two stats listeners; later instances destroy
 * themselves, and Update pumps Galaxy each frame while it is initialized. Unlocking queues ids and
 * requests the user's stats; when that request succeeds, GrantAchievements sets each queued id and
 * its auto-unlocked partner, then stores them in one call. Debug builds add an Alt+R reset and an
 * Alt+G text field for unlocking by hand.
 */
using Galaxy.Api;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GogController : MonoBehaviour, IAchievementsController, IDlcController, IServiceController
{
    private const string CLIENT_ID = "YOUR_GOG_CLIENT_ID";
    private const string CLIENT_SECRET = "YOUR_GOG_CLIENT_SECRET";
    private const ulong BLISSFUL_SLEEP_PRODUCT_ID = 1106111796U;

    private static GogController s_instance;
    /// <summary>
    /// Starts true and is cleared for a duplicate or a failed Galaxy start; it gates ProcessData,
    /// the unlock and reset shortcuts, and shutdown.
    /// </summary>
    private bool m_Init = true;
    private ServicesSettings m_Settings;

    private StatsRequestListener m_RequestListener;
    private StatsStoreListener m_StoreListener;
    /// <summary>
    /// Achievement ids waiting for a stats retrieval; filled by UnlockAchievement and emptied in
    /// GrantAchievements once they are set.
    /// </summary>
    private List<string> m_Ids = new List<string>();

    /// <summary>
    /// Set by the debug Alt+R shortcut so the next successful retrieval resets everything instead
    /// of granting.
    /// </summary>
    private bool m_ResetAchievements;
    private bool m_ShowDebugUI;
    private string m_DebugAchievement = string.Empty;

    public static GogController Instance
    {
        get
        {
            return s_instance ?? (s_instance = new GameObject("GogController").AddComponent<GogController>());
        }
    }

    private void Start()
    {
        if (s_instance != null && s_instance != this)
        {
            // Galaxy belongs to the first controller: this one neither pumps nor shuts it down.
            m_Init = false;
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);

        try
        {
            GalaxyInstance.Init(CLIENT_ID, CLIENT_SECRET);
            GalaxyInstance.User().SignInGalaxy();
        }
        catch (GalaxyInstance.Error e)
        {
            // Without Galaxy the game goes on; nothing is pumped or shut down.
            m_Init = false;
            Debug.LogError("GOG Galaxy not initialized: " + e.Message);
            return;
        }

        m_RequestListener = new StatsRequestListener();
        // Achievements are set only after the stats retrieval succeeds, so granting is driven by
        // this event.
        m_RequestListener.RequestSuccess += GrantAchievements;
        m_StoreListener = new StatsStoreListener();
        GalaxyInstance.ListenerRegistrar().Register(ListenerType.USER_STATS_AND_ACHIEVEMENTS_RETRIEVE, m_RequestListener);
        GalaxyInstance.ListenerRegistrar().Register(ListenerType.STATS_AND_ACHIEVEMENTS_STORE, m_StoreListener);

        // GrantAchievements reads the auto-unlock pairs from these settings.
        m_Settings = BalanceSingleton<ServicesSettings>.instance;
    }

    private void Update()
    {
        if (Debug.isDebugBuild)
        {
            if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.R) && m_Init && GalaxyInstance.User().SignedIn())
            {
                GalaxyInstance.Stats().RequestUserStatsAndAchievements();
                m_ResetAchievements = true;
                Debug.Log("Try reset GOG achievements!");
            }

            if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.G))
            {
                m_ShowDebugUI = true;
            }
        }

        if (m_Init)
        {
            // Pumps Galaxy each frame; listener callbacks, and through them GrantAchievements, are
            // delivered from this call.
            GalaxyInstance.ProcessData();
        }
    }

    private void OnGUI()
    {
        if (Debug.isDebugBuild && m_ShowDebugUI)
        {
            int center_x = Screen.width / 2;
            int center_y = Screen.height / 2;

            // The field is 150 by 20 pixels centred on the screen and the button 75 wide just to
            // its right; on 1920x1080 the field starts at x 885, y 530 and the button at x 1040.
            m_DebugAchievement = GUI.TextField(
                new Rect(center_x - 75, center_y - 10, 150, 20), m_DebugAchievement);

            if (GUI.Button(new Rect(center_x + 80, center_y - 10, 75, 20), "Try Unlock"))
            {
                // The text may hold several ids separated by spaces, since UnlockAchievement
                // splits it.
                UnlockAchievement(m_DebugAchievement);
                m_ShowDebugUI = false;
            }
        }
    }

    private void OnDestroy()
    {
        if (m_Init)
        {
            GalaxyInstance.ListenerRegistrar().Unregister(ListenerType.USER_STATS_AND_ACHIEVEMENTS_RETRIEVE, m_RequestListener);
            GalaxyInstance.ListenerRegistrar().Unregister(ListenerType.STATS_AND_ACHIEVEMENTS_STORE, m_StoreListener);
            GalaxyInstance.Shutdown(true);
        }
    }

    public void UnlockAchievement(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            // Splitting on single spaces lets one string carry several ids; "A  B" gives "A", ""
            // and "B", and the array overload filters out the empty entry.
            UnlockAchievement(id.Split(' '));
        }
    }

    public void UnlockAchievement(string[] ids)
    {
        if (m_Init && GalaxyInstance.User().SignedIn())
        {
            // Ids already pending are skipped so an id is not queued twice; nothing is queued
            // unless Galaxy is initialized and the user is signed in.
            ids.Where(id => !string.IsNullOrEmpty(id)
                && !m_Ids.Contains(id)).Modify(id => m_Ids.Add(id));
            // Each call requests stats again; the success callback grants everything still queued.
            GalaxyInstance.Stats().RequestUserStatsAndAchievements();

            Debug.Log("Try unlock GOG achievements: " + m_Ids.Aggregate(string.Empty, (s, id) => s + " " + id).Trim());
        }
    }

    private void GrantAchievements()
    {
        // A reset leaves m_Ids untouched, so ids queued meanwhile are granted after the next
        // successful retrieval.
        if (Debug.isDebugBuild && m_ResetAchievements)
        {
            GalaxyInstance.Stats().ResetStatsAndAchievements();
            m_ResetAchievements = false;
        }
        else
        {
            m_Ids.ForEach(
                id =>
                {
                    GalaxyInstance.Stats().SetAchievement(id);
                    // An achievement may unlock a partner through AutoUnlockedMap; when the map
                    // returns the id itself, nothing extra is set.
                    var id2 = m_Settings.AutoUnlockedMap.GetValue(id);
                    if (id2 != id)
                    {
                        GalaxyInstance.Stats().SetAchievement(id2);
                    }
                }
            );
            m_Ids.Clear();
            // One store call commits every id set in this pass.
            GalaxyInstance.Stats().StoreStatsAndAchievements();
        }
    }

    public bool IsDlcPurchased(ChaptersSettings.Chapters chapter)
    {
        // Reports the installed state as ownership.
        return IsDlcInstalled(chapter);
    }

    public bool IsDlcInstalled(ChaptersSettings.Chapters chapter)
    {
        return GalaxyInstance.Apps().IsDlcInstalled(ChapterToProductId(chapter));
    }

    public void InstallDlc(ChaptersSettings.Chapters chapter)
    {
        Application.OpenURL("https://www.gog.com/game/beholder_blissful_sleep");
    }

    public float GetDlcDownloadProgress(ChaptersSettings.Chapters chapter)
    {
        // This store always reports 0 here.
        return 0f;
    }

    public void PurchaseDlc(ChaptersSettings.Chapters chapter)
    {
    }

    private static ulong ChapterToProductId(ChaptersSettings.Chapters chapter)
    {
        // Only BlissfulSleep maps to a product id; every other chapter is passed to Galaxy as 0.
        return (ulong)((chapter == ChaptersSettings.Chapters.BlissfulSleep) ? 1106111796UL : 0UL);
    }
    
}
