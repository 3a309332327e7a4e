// Stand-ins for the ad network, the app store and the game services platform, none of which
// exists here: a rewarded ad is always ready and plays to its end, the store answers unpaid, and
// the game services keep what was reported and print it where the platform would show a screen.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ThirdParty
{
    public class Ads
    {
        private readonly Action<bool> _onRewardedFinished;

        public Ads(Action<bool> onRewardedFinished)
        {
            _onRewardedFinished = onRewardedFinished;
        }

        public bool ShouldShowRewardButton()
        {
            return true;
        }

        public void ShowRewarded()
        {
            Debug.Log("Ads: the rewarded ad played to its end");
            _onRewardedFinished(true);
        }
    }

    public class InApps
    {
        public void PurchaseNoAds()
        {
            Debug.Log("Store: no-ads was not paid; nothing is bought");
        }
    }

    public class GameServices
    {
        private readonly List<string> _achievements = new List<string>();
        private int _bestScore;

        public void ReportScore(int score)
        {
            _bestScore = Math.Max(_bestScore, score);
        }

        public void UnlockAchievement(string id)
        {
            if (!_achievements.Contains(id))
            {
                _achievements.Add(id);
            }
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboard: best score " + _bestScore);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Achievements: " + (_achievements.Count == 0 ? "none" : string.Join(", ", _achievements)));
        }
    }
}
