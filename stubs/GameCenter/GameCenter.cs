// Stand-in for Game Center (UnityEngine.SocialPlatforms.GameCenter): keeps the player's achievement
// progress in memory, as the service would for the signed-in player.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public static class GameCenterPlatform
    {
        public static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();

        public static void ResetAllAchievements(Action<bool> callback)
        {
            Achievements.Clear();
            if (callback != null) callback(true);
        }
    }
}

namespace UnityEngine
{
    /// <summary>Stand-in for UnityEngine.Social with Game Center as the active platform.</summary>
    public static class Social
    {
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            SocialPlatforms.GameCenter.GameCenterPlatform.Achievements[achievementID] = progress;
            if (callback != null) callback(true);
        }
    }
}
