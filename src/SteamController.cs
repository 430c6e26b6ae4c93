using Steamworks;
using UnityEngine;

/// <summary>
/// Base of the Steam builds: starts Steam for the build's app id.
/// </summary>
public abstract class SteamController : MonoBehaviour, IServiceController
{
    protected abstract AppId_t AppId { get; }

    protected virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);
        if (!SteamAPI.Init(AppId))
        {
            Debug.LogError("Steam not initialized!");
        }
    }
}
