// Stand-in for the Origin SDK (sign-in and store service): plain C#, no client. Startup always
// succeeds. GrantAchievement answers through its callback on the next Update(); a granted id is
// added to SDK.GrantedAchievements. A test can set SDK.FailNextGrants: each grant made while it is
// above zero answers with an error and takes one off it. Startup starts a fresh granted list.
using System;
using System.Collections.Generic;
using Origin.Data;

namespace Origin.Data
{
    public class AchievementT
    {
        public string AchievementId;
        public string AchievementSet;
        public int Progress;
    }
}

namespace Origin
{
    public enum OriginErrorT
    {
        SUCCESS = 0,
        ERROR_GENERAL = -1,
        ERROR_NOT_STARTED = -2
    }

    public delegate void AchievementCallback(AchievementT data, OriginErrorT error);

    public class SDK
    {
        public class StartupInputT
        {
            public string ContentId;
            public string Language;
            public string Title;
        }

        public class StartupOutputT
        {
        }

        public enum StartupType
        {
            Game
        }

        public static List<string> GrantedAchievements = new List<string>();
        public static int FailNextGrants;

        private bool m_Started;
        private List<Action> m_Answers = new List<Action>();

        public event Action Disconnected;

        public ulong DefaultUser { get { return m_Started ? 1UL : 0UL; } }
        public ulong DefaultPersona { get { return m_Started ? 2UL : 0UL; } }

        public OriginErrorT Startup(StartupType type, string secret, StartupInputT input, out StartupOutputT output)
        {
            output = new StartupOutputT();
            GrantedAchievements.Clear();
            m_Started = true;
            return OriginErrorT.SUCCESS;
        }

        public void GrantAchievement(ulong user, ulong persona, string achievementId, string achievementSet,
            int progress, uint timeout, AchievementCallback callback)
        {
            var data = new AchievementT();
            data.AchievementId = achievementId;
            data.AchievementSet = achievementSet;
            data.Progress = progress;
            var error = OriginErrorT.SUCCESS;
            if (!m_Started)
            {
                error = OriginErrorT.ERROR_NOT_STARTED;
            }
            else if (FailNextGrants > 0)
            {
                FailNextGrants--;
                error = OriginErrorT.ERROR_GENERAL;
            }
            m_Answers.Add(() =>
            {
                if (error == OriginErrorT.SUCCESS)
                {
                    GrantedAchievements.Add(achievementId);
                }
                if (callback != null)
                {
                    callback(data, error);
                }
            });
        }

        // Answers the grants made before this call; a grant made inside a callback waits.
        public void Update()
        {
            var answers = new List<Action>(m_Answers);
            m_Answers.Clear();
            foreach (var answer in answers)
            {
                answer();
            }
        }

        public void Shutdown()
        {
            m_Answers.Clear();
            m_Started = false;
        }
    }
}
