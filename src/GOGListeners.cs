/*
 * Turns GOG Galaxy stats callbacks into plain C# events: one listener reports whether retrieving
 * the user's stats and achievements succeeded, the other whether storing them did. The user id and
 * failure reason are dropped, and with no subscribers a callback does nothing.
 */
using Galaxy.Api;
using System;

public class StatsRequestListener : IUserStatsAndAchievementsRetrieveListener
{
    /// <summary>
    /// GogController subscribes only to RequestSuccess, where it grants or resets the pending
    /// achievements.
    /// </summary>
    public event Action RequestSuccess;
    public event Action RequestFailed;

    public override void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, FailureReason failureReason)
    {
        if (RequestFailed != null)
        {
            RequestFailed();
        }
    }

    public override void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID)
    {
        if (RequestSuccess != null)
        {
            RequestSuccess();
        }
    }
}

public class StatsStoreListener : IStatsAndAchievementsStoreListener
{
    public event Action StorageSuccess;
    public event Action StorageFailed;

    public override void OnUserStatsAndAchievementsStoreFailure(FailureReason failureReason)
    {
        if (StorageFailed != null)
        {
            StorageFailed();
        }
    }

    public override void OnUserStatsAndAchievementsStoreSuccess()
    {
        if (StorageSuccess != null)
        {
            StorageSuccess();
        }
    }
}
