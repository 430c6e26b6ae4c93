/*
 * Keeps one persistent component that, on its first Start, calls the native plugin's executeAPI
 * entry once with the game id; any exception from that call is logged and the game goes on.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class DmmController : MonoBehaviour, IServiceController
{
    private const string GAME_ID = "YOUR_DMM_GAME_ID";

    [DllImport ("plugin", EntryPoint = "executeAPI", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    private static extern void DRM(string gameId);

    private static DmmController s_instance;

    public static DmmController Instance
    {
        get
        {
            return s_instance ?? (s_instance = new GameObject("DmmController").AddComponent<DmmController>());
        }
    }

    private void Start()
    {
        if (s_instance != null && s_instance != this)
        {
            // Only the first component survives, so the native call runs once per session.
            Destroy(gameObject);
        }
        else
        {
            s_instance = this;
            DontDestroyOnLoad(gameObject);

            try
            {
                DRM(GAME_ID);
            }
            catch
            {
                Debug.LogError("DMM not initializated!");
            }
        }
    }
}
