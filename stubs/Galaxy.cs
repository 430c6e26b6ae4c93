// Stand-in for the GOG Galaxy SDK (sign-in and store service): plain C#, no network. Init with a
// client id and secret makes it ready; results reach the registered listeners only in ProcessData:
// a stats request queues a retrieve success, a store queues a store success, and only when that is
// delivered are the achievements set before it "stored" (GetAchievement reads them). No DLC is
// installed unless a test calls Apps().SetDlcInstalled. Calls before Init (or after Shutdown)
// throw GalaxyInstance.Error. The state is static; a new Init starts it afresh.
using System;
using System.Collections.Generic;

namespace Galaxy.Api
{
    public class GalaxyID { }

    public enum FailureReason
    {
        FAILURE_REASON_UNDEFINED
    }

    public enum ListenerType
    {
        USER_STATS_AND_ACHIEVEMENTS_RETRIEVE,
        STATS_AND_ACHIEVEMENTS_STORE
    }

    public abstract class IGalaxyListener { }

    public abstract class IUserStatsAndAchievementsRetrieveListener : IGalaxyListener
    {
        public abstract void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID);
        public abstract void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, FailureReason failureReason);
    }

    public abstract class IStatsAndAchievementsStoreListener : IGalaxyListener
    {
        public abstract void OnUserStatsAndAchievementsStoreSuccess();
        public abstract void OnUserStatsAndAchievementsStoreFailure(FailureReason failureReason);
    }

    public static class GalaxyInstance
    {
        public class Error : Exception
        {
            public Error(string message) : base(message) { }
        }

        public class UserApi
        {
            public void SignInGalaxy() { Check(); s_SignedIn = true; }
            public bool SignedIn() { Check(); return s_SignedIn; }
        }

        public class StatsApi
        {
            // A null entry in the queue is a retrieve; a list is a store of those names.
            public void RequestUserStatsAndAchievements() { Check(); s_Queue.Add(null); }
            public void SetAchievement(string name) { Check(); s_Set.Add(name); }
            public void ResetStatsAndAchievements() { Check(); s_Set.Clear(); s_Stored.Clear(); }

            public void StoreStatsAndAchievements()
            {
                Check();
                s_Queue.Add(new List<string>(s_Set));
                s_Set.Clear();
            }

            // True once the achievement was set and its store was delivered.
            public bool GetAchievement(string name) { Check(); return s_Stored.Contains(name); }
        }

        public class AppsApi
        {
            public bool IsDlcInstalled(ulong productId) { Check(); return s_Dlcs.Contains(productId); }
            public void SetDlcInstalled(ulong productId) { Check(); s_Dlcs.Add(productId); }
        }

        public class RegistrarApi
        {
            public void Register(ListenerType type, IGalaxyListener listener) { Check(); s_Listeners[listener] = type; }
            public void Unregister(ListenerType type, IGalaxyListener listener) { Check(); s_Listeners.Remove(listener); }
        }

        private static bool s_Ready;
        private static bool s_SignedIn;
        private static HashSet<string> s_Set = new HashSet<string>();
        private static HashSet<string> s_Stored = new HashSet<string>();
        private static HashSet<ulong> s_Dlcs = new HashSet<ulong>();
        private static List<List<string>> s_Queue = new List<List<string>>();
        private static Dictionary<IGalaxyListener, ListenerType> s_Listeners = new Dictionary<IGalaxyListener, ListenerType>();

        private static void Check()
        {
            if (!s_Ready)
            {
                throw new Error("not initialized");
            }
        }

        public static void Init(string clientId, string clientSecret)
        {
            s_Ready = false;
            s_SignedIn = false;
            s_Set.Clear();
            s_Stored.Clear();
            s_Dlcs.Clear();
            s_Queue.Clear();
            s_Listeners.Clear();
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(clientSecret))
            {
                throw new Error("no client id or secret");
            }
            s_Ready = true;
        }

        public static UserApi User() { Check(); return new UserApi(); }
        public static StatsApi Stats() { Check(); return new StatsApi(); }
        public static AppsApi Apps() { Check(); return new AppsApi(); }
        public static RegistrarApi ListenerRegistrar() { Check(); return new RegistrarApi(); }

        // Delivers the results queued before this call; later ones wait for the next call.
        public static void ProcessData()
        {
            Check();
            var results = new List<List<string>>(s_Queue);
            s_Queue.Clear();
            foreach (var stored in results)
            {
                var type = ListenerType.USER_STATS_AND_ACHIEVEMENTS_RETRIEVE;
                if (stored != null)
                {
                    type = ListenerType.STATS_AND_ACHIEVEMENTS_STORE;
                    s_Stored.UnionWith(stored);
                }
                foreach (var pair in new List<KeyValuePair<IGalaxyListener, ListenerType>>(s_Listeners))
                {
                    if (pair.Value == type && stored == null)
                    {
                        ((IUserStatsAndAchievementsRetrieveListener)pair.Key).OnUserStatsAndAchievementsRetrieveSuccess(new GalaxyID());
                    }
                    else if (pair.Value == type)
                    {
                        ((IStatsAndAchievementsStoreListener)pair.Key).OnUserStatsAndAchievementsStoreSuccess();
                    }
                }
            }
        }

        public static void Shutdown(bool unloadModule)
        {
            Check();
            s_Ready = false;
            s_SignedIn = false;
            s_Listeners.Clear();
        }
    }
}
