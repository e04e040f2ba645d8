// Stand-in for UnityEngine.Social (the platform's sign-in service): never signed in, every call answers false.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
            public string userName { get { return ""; } }
            public string id { get { return "0"; } }
            public void Authenticate(Action<bool> callback) { callback(false); }
        }

        private static readonly ILocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        /// <summary>
        /// Sends nothing; the callback gets false at once.
        /// </summary>
        public static void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }

        public static void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(new IAchievement[0]); }

        /// <summary>
        /// Does nothing here; Unity opens the platform's achievements view.
        /// </summary>
        public static void ShowAchievementsUI() { }
    }
}
