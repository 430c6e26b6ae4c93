/*
 * Declares what a store controller may offer: achievements, per-chapter DLC purchase and install,
 * cloud save files, a finalize step and store localization.
 */
using System.Collections.Generic;

/// <summary>
/// A store's controller; ServicesController sends each request to the interfaces it implements.
/// </summary>
public interface IServiceController {
}

public interface IAchievementsController {
    void UnlockAchievement(string id);
    void UnlockAchievement(string[] ids);
}

/// <summary>
/// Every member takes a chapter, so purchase, install and progress are tracked for each chapter of
/// ChaptersSettings.Chapters.
/// </summary>
public interface IDlcController {
    bool IsDlcPurchased(ChaptersSettings.Chapters chapter);
    bool IsDlcInstalled(ChaptersSettings.Chapters chapter);
    void InstallDlc(ChaptersSettings.Chapters chapter);
    void PurchaseDlc(ChaptersSettings.Chapters chapter);
    float GetDlcDownloadProgress(ChaptersSettings.Chapters chapter);
}

/// <summary>
/// Files are addressed by path and written and read as whole byte arrays.
/// </summary>
public interface ICloudSavesController {
    IEnumerable<string> ListFiles();
    void WriteFile(string path, byte[] content);
    byte[] ReadFile(string path);
}

public interface IFinalizableServiceController {
    void ServiceFinalize();
}

public interface ILocalizationController {
    LocalizationSettings LocalizationSettings { get; }
    bool LoadNotice { get; }
}
