// Stand-in for the Steamworks API (the Steam store client): plain C#, no client. Init always
// succeeds and records the app id the game runs as (SteamAPI.RunningAppId); there is no ownership
// or launch check.
namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public static class SteamAPI
    {
        private static AppId_t s_RunningAppId;

        public static AppId_t RunningAppId { get { return s_RunningAppId; } }

        public static bool Init(AppId_t appId)
        {
            s_RunningAppId = appId;
            return true;
        }
    }
}
