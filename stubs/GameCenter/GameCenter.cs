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
