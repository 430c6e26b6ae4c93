/*
 * Adapts the Steam controller to one fixed app id and adds localization and DLC answers. On Awake
 * it registers itself as the shared instance and loads its localization settings. Every DLC query
 * reports chapters as owned, installed and fully downloaded, and install and purchase requests do
 * nothing.
 */
using Steamworks;
using UnityEngine;
public class ChinaSteamController : SteamController, ILocalizationController, IDlcController
{
    private static ChinaSteamController s_instance;

    public static ChinaSteamController Instance
    {
        get
        {
            // AddComponent runs Awake at once, and Awake stores the new component in s_instance,
            // so later reads return that same component.
            return s_instance ?? new GameObject("ChinaSteamController").AddComponent<ChinaSteamController>();
        }
    }

    public LocalizationSettings LocalizationSettings { get; private set; }
    public bool LoadNotice { get { return true; } }

    protected override AppId_t AppId
    {
        get
        {
            return new AppId_t((uint)1048310);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        s_instance = this;
        LocalizationSettings = BalanceObject.Find<LocalizationSettings>("ChinaSteamLocalizationSettings");
    }

    public bool IsDlcPurchased(ChaptersSettings.Chapters chapter)
    {
        return true;
    }

    public bool IsDlcInstalled(ChaptersSettings.Chapters chapter)
    {
        return true;
    }

    public void InstallDlc(ChaptersSettings.Chapters chapter)
    {
    }

    public void PurchaseDlc(ChaptersSettings.Chapters chapter)
    {
    }

    public float GetDlcDownloadProgress(ChaptersSettings.Chapters chapter)
    {
        return 1f;
    }
}
