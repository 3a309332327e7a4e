/*
 * In-game HUD that shows the current score and gem count and passes taps on its screen button to
 * InputManager. The displayed values refresh from ScoreManager and SaveDataManager change events,
 * which are subscribed in ActivatePanel and removed in DeactivatePanel. When the game ends, it
 * opens the game-over panel and closes itself.
 */
using Valratra.DesignPatterns;
using Valratra.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZenreNix.ZigZag
{
    public class PanelGame : ValratraPanel
    {
        [SerializeField] private ValratraButton _tapScreenButton;
        [SerializeField] private Text _currentScoreText;
        [SerializeField] private Text _currentGemsText;

        protected override void ActivatePanel()
        {
            // The values are drawn at once, because the change events only report later changes.
            UpdateCurrentScore();
            UpdateCurrentGems();

            GameManager.OnEndGame += OnEndGameHandler;
            ScoreManager.OnScoreChange += OnScoreChangeHandler;
            SaveDataManager.OnGemsChange += OnGemsChangeHandler;
        }

        protected override void ActivateControls()
        {
            // Unsubscribing first keeps repeated activation from attaching the tap handler twice.
            DeactivateControls();
            _tapScreenButton.OnDown += OnScreenDownHandler;
        }

        protected override void DeactivateControls()
        {
            _tapScreenButton.OnDown -= OnScreenDownHandler;
        }

        protected override void DeactivatePanel()
        {
            GameManager.OnEndGame -= OnEndGameHandler;
            ScoreManager.OnScoreChange -= OnScoreChangeHandler;
            SaveDataManager.OnGemsChange -= OnGemsChangeHandler;
        }

        private void OnScoreChangeHandler()
        {
            UpdateCurrentScore();
        }

        private void OnGemsChangeHandler()
        {
            UpdateCurrentGems();
        }

        private void OnScreenDownHandler()
        {
            InputManager.Instance.TapScreenButton();
        }

        private void OnEndGameHandler()
        {
            // The next panel opens before this one closes.
            GameCanvas.Instance.PanelGameOver.Open();
            Close();
        }

        private void UpdateCurrentScore()
        {
            _currentScoreText.text = ScoreManager.Instance.CurrentScore.ToString();
        }

        private void UpdateCurrentGems()
        {
            _currentGemsText.text = SaveDataManager.Instance.Gems.ToString();
        }
    }
}
