/*
 * Holds the four panels wired into the scene and hands them to other code through read-only
 * properties. Its Start opens the main menu panel.
 */
using Valratra.DesignPatterns;
using UnityEngine;

namespace ZenreNix.ZigZag
{
    public class GameCanvas : SingletonMonobehaviour<GameCanvas>
    {
        [SerializeField] private PanelMainMenu _panelMainMenu;
        [SerializeField] private PanelGame _panelGame;
        [SerializeField] private PanelGameOver _panelGameOver;
        [SerializeField] private PanelShop _panelShop;

        public PanelMainMenu PanelMainMenu => _panelMainMenu;
        public PanelGame PanelGame => _panelGame;
        public PanelGameOver PanelGameOver => _panelGameOver;
        public PanelShop PanelShop => _panelShop;

        private void Start()
        {
            _panelMainMenu.Open();
        }
    }
}
