/*
 * Keeps the hero models and their prices in parallel arrays indexed by hero number and shows only
 * the selected model. It tracks the shown one for browsing, and Start shows the saved current
 * hero.
 */
using Valratra.DesignPatterns;
using UnityEngine;

namespace ZenreNix.ZigZag
{
    /// <summary>
    /// Shows one hero model at a time; browsing wraps at both ends as PanelShop's index does.
    /// </summary>
    public class PlayerSelection : SingletonMonobehaviour<PlayerSelection>
    {
        [SerializeField] private GameObject[] _heroes;
        [SerializeField] private int[] _prices;

        private int _shownHero;

        public int HeroesCount => _heroes.Length;

        public int GetPriceForHero(int heroIndex)
        {
            return _prices[heroIndex];
        }

        public void SelectPlayer(int heroIndex)
        {
            _shownHero = heroIndex;
            for (var i = 0; i < _heroes.Length; i++)
            {
                _heroes[i].SetActive(i == heroIndex);
            }
        }

        public void MoveToLeftPlayer()
        {
            // Adding HeroesCount before subtracting keeps the index non-negative: with 3 heroes,
            // stepping left from 0 gives (0 + 3 - 1) % 3 = 2.
            SelectPlayer((_shownHero + HeroesCount - 1) % HeroesCount);
        }

        public void MoveToRightPlayer()
        {
            SelectPlayer((_shownHero + 1) % HeroesCount);
        }

        private void Start()
        {
            SelectPlayer(SaveDataManager.Instance.CurrentHero);
        }
    }
}
