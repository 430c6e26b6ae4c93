/*
 * Exercises ServicesController's static API against the DMM, GOG and Origin store controllers,
 * checking the log, the fake Galaxy stats and the Origin SDK's granted list. Each test sets the
 * current controller, either through ServicesController.s_controller or the private Initialize,
 * then calls the static methods and advances frames, because grants land on later frames rather
 * than inside UnlockAchievement. Settings maps id A to a companion A2 and to the Origin id OA, and
 * the GOG and Origin tests expect those ids to be granted.
 */
using System.Reflection;
using Galaxy.Api;
using Origin;
using UnityEngine;
using Xunit;

public class ServicesTests : EngineTest
{
    /// <summary>
    /// Reaches the private static members used through reflection: the s_instance field and
    /// Initialize.
    /// </summary>
    const BindingFlags Private = BindingFlags.Static | BindingFlags.NonPublic;
    const ChaptersSettings.Chapters Dlc = ChaptersSettings.Chapters.BlissfulSleep;

    // A fresh player keeps the last test's destroyed controller in s_instance, which Instance returns.
    static void Settings<T>()
    {
        typeof(T).GetField("s_instance", Private).SetValue(null, null);
        var settings = Asset<ServicesSettings>();
        // Unlocking A also grants A2, which the GOG and Origin tests look for after A.
        settings.AutoUnlockedMap.Ids["A"] = "A2";
        settings.OriginMap.Ids["A"] = "OA";
    }

    static void StartGog()
    {
        Settings<GogController>();
        // Initialize is private and static, so it is invoked with no target and no arguments. The
        // frame after it lets the new controller start.
        typeof(ServicesController).GetMethod("Initialize", Private).Invoke(null, null);
        Host.Frame();
    }

    [Fact]
    public void DispatchDropsEmptyIdsAndFallsBackWhenTheStoreLacksAPart()
    {
        // DMM has achievements but no DLC, cloud save or localization part, so those calls take
        // their fallbacks.
        ServicesController.s_controller = Add<DmmController>("Dmm");
        var installed = 0;
        System.Action raised = () => installed++;
        ServicesController.DlcInstalledEvent += raised;
        // Null and empty ids are dropped before dispatch, so nothing about a missing part is
        // logged yet.
        ServicesController.UnlockAchievement((string)null);
        ServicesController.UnlockAchievement("");
        Assert.False(Logged("doesn't implement"));

        // With no DLC part, purchased and installed both report true and progress reports 100. By
        // the time the handler is removed, DlcInstalledEvent has fired exactly once.
        Assert.True(ServicesController.IsDlcPurchased(Dlc));
        Assert.True(ServicesController.IsDlcInstalled(Dlc));
        ServicesController.DlcInstalledEvent -= raised;
        Assert.Equal(1, installed);
        Assert.Equal(100f, ServicesController.GetDlcDownloadProgress(Dlc));
        Assert.Null(ServicesController.GetCloudSavesController());
        Assert.Null(ServicesController.GetLocalizationController());
        Assert.True(Logged("doesn't implement IDlcController"));
    }

    [Fact]
    public void GogGrantsQueuedIdsWithTheirCompanionsAfterTheRetrieve()
    {
        StartGog();
        Assert.True(Logged("GOG_API initialized"));
        // A second controller stands down and leaves Galaxy running.
        Add<GogController>("Second");
        Host.Frame();
        Assert.False(Logged("Exception"));
        // The whole id string is logged, and the next two frames grant A, B and A's companion A2.
        ServicesController.UnlockAchievement("A B");
        Assert.True(Logged("Try unlock GOG achievements: A B"));
        Host.Frames(2);
        foreach (var id in new[] { "A", "B", "A2" }) Assert.True(GalaxyInstance.Stats().GetAchievement(id));

        Assert.False(ServicesController.IsDlcInstalled(Dlc));
        // Marking that app installed in the fake Galaxy flips IsDlcInstalled. InstallDlc then
        // opens the GOG store page.
        GalaxyInstance.Apps().SetDlcInstalled(1106111796);
        Assert.True(ServicesController.IsDlcInstalled(Dlc));
        ServicesController.InstallDlc(Dlc);
        Assert.True(Logged("OpenURL: https://www.gog.com/game/"));
    }

    [Fact]
    public void GogDebugKeysResetAchievementsAndUnlockTheTypedId()
    {
        // The debug keys act only in debug builds. Alt+R resets every achievement, so A is cleared
        // again.
        Debug.isDebugBuild = true;
        StartGog();
        ServicesController.UnlockAchievement("A");
        Host.Frames(2);
        Host.Press(KeyCode.LeftAlt);
        Host.Press(KeyCode.R);
        Host.Frame();
        Assert.False(GalaxyInstance.Stats().GetAchievement("A"));

        // G opens the unlock window. The typed id and the Try Unlock click are read on the frames
        // that follow.
        Host.Press(KeyCode.G);
        Host.Frame();
        GUI.s_Typed = "C";
        GUI.s_Clicks.Add("Try Unlock");
        Host.Frames(3);
        Assert.True(GalaxyInstance.Stats().GetAchievement("C"));
    }

    [Fact]
    public void OriginGrantsOneQueuedIdEverySevenSecondsUnderItsOriginId()
    {
        Settings<OriginController>();
        ServicesController.s_controller = OriginController.Instance;
        Assert.Same(ServicesController.s_controller, OriginController.Instance);
        Host.Frame();
        ServicesController.UnlockAchievement("A");
        // Nothing is granted after 340 frames. The first grant, under the Origin id OA, lands by
        // frame 360, and its companion A2 lands 720 frames later.
        Host.Frames(340);
        Assert.Empty(SDK.GrantedAchievements);
        Host.Frames(20);
        Assert.Equal(new[] { "OA" }, SDK.GrantedAchievements);
        Host.Frames(720);
        Assert.Equal(new[] { "OA", "A2" }, SDK.GrantedAchievements);
    }

    [Fact]
    public void OriginRetriesAFailedGrantAndShutsDownOnDestroy()
    {
        Settings<OriginController>();
        ServicesController.s_controller = OriginController.Instance;
        Host.Frame();
        Add<OriginController>("Second");
        Host.Frame();
        // The first grant fails and its error is logged. The id stays queued and is granted on the
        // next interval.
        SDK.FailNextGrants = 1;
        ServicesController.UnlockAchievement("B");
        Host.Frames(360);
        Assert.True(Logged("Cannot unlock achivment ERROR_GENERAL"));
        Assert.Empty(SDK.GrantedAchievements);
        Host.Frames(360);
        Assert.Equal(new[] { "B" }, SDK.GrantedAchievements);

        // Destroying the running instance shuts the SDK down. The second controller added earlier
        // must not cause a null reference.
        Object.Destroy(OriginController.Instance.gameObject);
        Assert.True(Logged("Origin SDK Shutting Down."));
        Assert.False(Logged("NullReferenceException"));
    }
}
