/*
 * Unlocks the all-heroes achievement once every saved BoughtHeroes entry is true; TrueForAll also
 * holds for an empty array.
 */
using System;
using Valratra.DesignPatterns;
using UnityEngine;

namespace ZenreNix.ZigZag
{
    public class AchievementsManager : SingletonMonobehaviour<AchievementsManager>
    {
        [SerializeField] private string _allHeroesAchievementId;

        public void CheckAllHeroesAchievement()
        {
            if (Array.TrueForAll(SaveDataManager.Instance.BoughtHeroes, bought => bought))
            {
                ThirdPartyManager.Instance.GameServices.UnlockAchievement(_allHeroesAchievementId);
            }
        }
    }
}
