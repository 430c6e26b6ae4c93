/*
 * Tests store controllers that need the game window or a store SDK: Rail's achievements, cloud
 * files, saves, DLC and title, DMM's single check, China Steam's DLC and load notice, and
 * LocalizationController's title. Window creates a real host window and reads its caption back
 * through Win32, so title checks see what the system shows. Settings gives each localization
 * settings asset the title and notice as $1 and $2, which later appear as localized text, and the
 * logo id "store".
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using rail;
using Steamworks;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

public class StoreControllersTests : EngineTest
{
    const ChaptersSettings.Chapters Dlc = ChaptersSettings.Chapters.BlissfulSleep;

    /// <summary>
    /// These Win32 calls find a window by its caption and read its text.
    /// </summary>
    [DllImport("user32.dll")] static extern IntPtr FindWindow(string cls, string caption);
    [DllImport("user32.dll")] static extern int GetWindowTextW(IntPtr window, StringBuilder text, int count);

    /// <summary>
    /// The count passed is the buffer capacity, terminator included.
    /// </summary>
    static string Caption(IntPtr window) { var s = new StringBuilder(256); GetWindowTextW(window, s, s.Capacity); return s.ToString(); }

    static LocalizationSettings Settings(string name) { var s = Asset<LocalizationSettings>(name); s.WindowTitle = "$1"; s.LoadNotice = "$2"; s.LogoId = "store"; return s; }

    // The game's window with that caption, the strings and the title settings.
    static IntPtr Window(string caption)
    {
        Host.CreateWindow(caption);
        Localization();
        Settings("WeGameLocalizationSettings");
        // Unlocking A on Rail also stores B.
        Asset<ServicesSettings>().AutoUnlockedMap.Ids["A"] = "B";
        return FindWindow(null, caption);
    }

    // The saved settings may have changed the language at start.
    static void TitleFollowsLanguage(IntPtr window)
    {
        global::Localization.instance.ChangeLocalization(SystemLanguage.Russian);
        Assert.Equal("Пример игры", Caption(window));
        global::Localization.instance.ChangeLocalization(SystemLanguage.English);
        Assert.Equal("Example Game", Caption(window));
    }

    // The store client started the game: its relaunch request is answered.
    class LaunchedByClient : MonoBehaviour { void Start() { Host.quitRequested = false; } }

    [Fact]
    public void RailStoresAchievementsFilesSavesDlcAndTitle()
    {
        var window = Window("Beholder");
        // A scene without the end-game controller: the save goes on without it.
        Chapters();
        var saves = Add<SaveLoadController>("SaveLoad", s => { s.SoundMixer = s.MusicMixer = s.EnvironmentMixer = new AudioMixer(); s.AutoSave = new GameObject(); s.GameSettings = Asset<GameSettings>(); });
        ServicesController.s_controller = Add<RailController>("RailController");
        Add<LaunchedByClient>("Client");
        Host.Frame();

        ServicesController.UnlockAchievement("A");
        // A is stored first, then its companion B.
        Assert.Equal(new[] { "A", "B" }, rail_api.StoredAchievements);
        Assert.True(Logged("achievement stored: name = B"));

        var cloud = ServicesController.GetCloudSavesController();
        var bytes = new byte[] { 1, 2 };
        // A file round-trips through Rail's cloud and shows up in its listing.
        cloud.WriteFile("a.txt", bytes);
        Assert.Equal(bytes, cloud.ReadFile("a.txt"));
        Assert.Contains("a.txt", cloud.ListFiles());

        // A fresh process: the save writer takes Rail as its cloud.
        FreshStart(ServicesController.s_controller);
        var saved = false;
        saves.OnNewSave += () => saved = true;
        // The save completes across frames, so the check keeps pumping frames for up to 5 s until
        // OnNewSave has fired and a .data file is listed in the cloud.
        saves.Save();
        Assert.True(SpinWait.SpinUntil(() => { Host.Frame(); return saved && cloud.ListFiles().Any(f => f.EndsWith(".data")); }, 5000));
        // Another one without local saves: its first listing copies them down.
        Directory.Delete(Path.Combine(Home, "Documents", "Test Studio", "Test Game", "Saves"), true);
        FreshStart(ServicesController.s_controller);
        Assert.Single(SaveLoadManager.GetSaves());

        Assert.False(ServicesController.IsDlcPurchased(Dlc));
        // Once the fake SDK reports ownership, the DLC reads as purchased. Install reports 100,
        // and purchase opens the store window for the DLC id.
        rail_api.SetDlcOwned(true);
        Assert.True(ServicesController.IsDlcPurchased(Dlc));
        ServicesController.InstallDlc(Dlc);
        Assert.Equal(100f, ServicesController.GetDlcDownloadProgress(Dlc));
        ServicesController.PurchaseDlc(Dlc);
        Assert.Equal(new[] { rail_api.DlcId }, rail_api.ShownStoreWindows);

        TitleFollowsLanguage(window);

        // Quitting unregisters every Rail callback by the next frame.
        Application.Quit();
        Host.Frame();
        Assert.Empty(RailCallBackHelper.s_Callbacks);
    }

    [Fact]
    public void RailBeforeTheReadyEventAndWithoutTheWindowChangesNothing()
    {
        var other = Window("Other");
        ServicesController.s_controller = Add<RailController>("RailController");
        rail_api.SetDlcOwned(true);
        // Before the ready event, the DLC calls do nothing: not purchased even though owned, zero
        // progress and no store window.
        Assert.False(ServicesController.IsDlcPurchased(Dlc));
        ServicesController.InstallDlc(Dlc);
        ServicesController.PurchaseDlc(Dlc);
        Assert.Equal(0f, ServicesController.GetDlcDownloadProgress(Dlc));
        Assert.Empty(rail_api.ShownStoreWindows);

        // The launch check quits and finalizes at the frame's end.
        Host.Frame();
        // A missing file reads back as null, and the window captioned Other keeps its caption.
        Assert.Null(ServicesController.GetCloudSavesController().ReadFile("missing.bin"));
        Assert.Equal("Other", Caption(other));
    }

    [Fact]
    public void DmmChecksOnceAndStaysAcrossScenes()
    {
        Host.RegisterScene("Next", delegate { });
        // The Instance made here survives the scene load, while the second controller is
        // destroyed. The not-initialized line is logged just once.
        var dmm = DmmController.Instance;
        ServicesController.s_controller = dmm;
        Host.Frame();
        var second = Add<DmmController>("Second");
        Host.Frame();
        SceneManager.LoadSceneAsync("Next");
        Host.Frame();
        Assert.True(dmm);
        Assert.False(second);
        Assert.Single(Logs, l => l == "DMM not initializated!");
    }

    [Fact]
    public void ChinaSteamStartsSteamOwnsDlcAndShowsTheLoadNotice()
    {
        Localization();
        Chapters();
        Settings("ChinaSteamLocalizationSettings");
        ServicesController.s_controller = ChinaSteamController.Instance;
        Assert.Same(ServicesController.s_controller, ChinaSteamController.Instance);
        // Instance starts Steam under a fixed app id.
        Assert.Equal(1048310u, SteamAPI.RunningAppId.m_AppId);
        Assert.True(ServicesController.IsDlcPurchased(Dlc) && ServicesController.IsDlcInstalled(Dlc));
        // Progress here is reported as a fraction, 1, where Rail reports 100.
        Assert.Equal(1f, ServicesController.GetDlcDownloadProgress(Dlc));

        var notice = new GameObject("LoadNotice");
        Add<Animator>(notice).enabled = false;
        var store = new GameObject("Store");
        store.SetActive(false);
        var logos = Add<LogoController>("Logos", c => { c.LoadNotice = notice; c.LoadNoticeText = Add<LocalizedText>(Child(notice, "Text"));
            c.Logos = new[] { new LogoController.LogoById { Id = "store", Logo = store } }; });
        // The load notice comes first: its text is localized, its animator runs and the store logo
        // waits. load_notice_finish hides the notice and shows the store logo.
        Host.Frame();
        Assert.Equal("This game is a work of fiction.", logos.LoadNoticeText.text);
        Assert.True(notice.GetComponent<Animator>().enabled && !store.activeSelf);

        logos.OnLogoAnimationFinished("load_notice_finish");
        Assert.True(!notice.activeSelf && store.activeSelf);
    }

    [Fact]
    public void WindowTitleFollowsTheLanguage()
    {
        var window = Window("Beholder");
        // The first frame sets the title. A second LocalizationController is destroyed.
        ServicesController.s_controller = LocalizationController.Instance;
        Host.Frame();
        Assert.Equal("Example Game", Caption(window));
        TitleFollowsLanguage(window);

        var second = Add<LocalizationController>("Second");
        Host.Frame();
        Assert.False(second);
    }
}
