using System;
using UnityEngine;

public class ServicesController
{
    /// <summary>
    /// The one active store; every static call below sends its request here.
    /// </summary>
    public static IServiceController s_controller;

    public static event Action DlcInstalledEvent;

    /// <summary>
    /// Runs once after the first scene loads and picks the store controller in use.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void Initialize()
    {
#if ORIGIN
        s_controller = OriginController.Instance;
#elif RAIL
        s_controller = RailController.Instance;
#elif DMM
        s_controller = DmmController.Instance;
#elif CHINA_STEAM
        s_controller = ChinaSteamController.Instance;
#elif WEGAME
        s_controller = LocalizationController.Instance;
#else
        s_controller = GogController.Instance;
		Debug.Log("GOG_API initialized");
#endif
    }
    

    public static void UnlockAchievement(string id)
    {
        // Null and empty ids are dropped here, before they reach any store.
        if (string.IsNullOrEmpty(id))
        {
            return;
        }
        CheckControllerTypeAndApply<IAchievementsController>(c => c.UnlockAchievement(id));
    }

    public static void UnlockAchievement(string[] id)
    {
        CheckControllerTypeAndApply<IAchievementsController>(c => c.UnlockAchievement(id));
    }

    public static bool IsDlcPurchased(ChaptersSettings.Chapters chapter)
    {
        // Stores without DLC support count every chapter as purchased.
        return CheckControllerTypeAndApply<IDlcController, bool>(c => c.IsDlcPurchased(chapter), () => true);
    }

    public static bool IsDlcInstalled(ChaptersSettings.Chapters chapter)
    {
        // Stores without DLC support count chapters as installed and load asset bundles instead.
        return CheckControllerTypeAndApply<IDlcController, bool>(c => c.IsDlcInstalled(chapter), () =>
        {
            InitializeAssetBundleManager();
            return true;
        });
    }

    public static void InstallDlc(ChaptersSettings.Chapters chapter)
    {
        CheckControllerTypeAndApply<IDlcController>(c => c.InstallDlc(chapter), () =>
        {
            InitializeAssetBundleManager();
        });
    }

    public static void PurchaseDlc(ChaptersSettings.Chapters chapter)
    {
        CheckControllerTypeAndApply<IDlcController>(c => c.PurchaseDlc(chapter), () => { });
    }

    public static float GetDlcDownloadProgress(ChaptersSettings.Chapters chapter)
    {
        // The fallback returns 100 on this path, while DLC controllers report their own range.
        return CheckControllerTypeAndApply<IDlcController, float>(c => c.GetDlcDownloadProgress(chapter), () => 100f);
    }

    public static void InitializeAssetBundleManager()
    {
        // DlcInstalledEvent is raised once the bundle manager has finished initializing.
        AssetBundles.AssetBundleManager.Initialize(() =>
        {
            if (DlcInstalledEvent != null)
            {
                DlcInstalledEvent();
            }
        });
    }

    public static void FinalizeService()
    {
        CheckControllerTypeAndApply<IFinalizableServiceController>(c => c.ServiceFinalize());
    }

    public static bool IsCloudSavesController()
    {
        return CheckControllerTypeAndApply<ICloudSavesController, bool>(c => true,
            () => false);
    }

    public static ICloudSavesController GetCloudSavesController()
    {
        return CheckControllerTypeAndApply<ICloudSavesController, ICloudSavesController>(c => c, () => null);
    }

    public static bool IsLocalizationController()
    {
        return CheckControllerTypeAndApply<ILocalizationController, bool>(c => true, () => false);
    }

    public static ILocalizationController GetLocalizationController()
    {
        return CheckControllerTypeAndApply<ILocalizationController, ILocalizationController>(c => c, () => null);
    }


    /// <summary>
    /// Wraps the void actions as functions that return null so both overloads share one dispatch.
    /// </summary>
    private static void CheckControllerTypeAndApply<T>(Action<T> applyIfCasted, Action applyElse = null) where T : class
    {
        Func<T, object> applyIfCastedFunc = c =>
            {
                if (applyIfCasted != null)
                {
                    applyIfCasted(c);
                }
                return null;
            };
        Func<object> applyElseFunc = delegate 
            {
                if (applyElse != null)
                {
                    applyElse();
                }
                return null;
            };
        CheckControllerTypeAndApply(applyIfCastedFunc, applyElseFunc);
    }

    private static TResult CheckControllerTypeAndApply<T, TResult>(Func<T, TResult> applyIfCasted, Func<TResult> applyElse = null) where T : class
    {
        // When the controller lacks the interface, a warning is logged and the fallback is used,
        // or default when no fallback is given.
        if (s_controller.IsNot<T>())
        {
            Debug.LogWarning("Current service controller doesn't implement " + typeof(T));
            return (applyElse != null) ? applyElse() : default(TResult);
        }
        return (applyIfCasted != null) ? applyIfCasted((T)s_controller) : default(TResult);
    }

}
