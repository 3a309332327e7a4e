/*
 * Game-over panel that shows the final score, best score and gem count. It offers buttons to
 * continue, go to the main menu, or watch a rewarded ad for gems. While the panel is open, it
 * listens for gem changes and for the rewarded-ad result. A successful ad adds GemsPerAd gems and
 * hides the reward button. Continue resumes through GameManager.ContinueGame, while main menu
 * calls ResetGame; both then open their panel, play the button sound and close this one.
 */
using Valratra.DesignPatterns;
using Valratra.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZenreNix.ZigZag
{
    public class PanelGameOver : ValratraPanel
    {
        [SerializeField] private Text _scoreText;
        [SerializeField] private Text _bestScoreText;
        [SerializeField] private Text _gemsText;
        [SerializeField] private ValratraButton _continueButton;
        [SerializeField] private ValratraButton _goToMainMenuButton;
        [SerializeField] private ValratraButton _rewardButton;
        [SerializeField] private Text _rewardGemText;


        protected override void ActivatePanel()
        {
            ThirdPartyManager.OnRewardedFinishedCallback += OnRewardedCallback;
            SaveDataManager.OnGemsChange += OnGemsChangeHandler;

            UpdateScore();
            UpdateGems();
            UpdateBestScore();

            // The reward button appears only when Ads allows it. DeactivatePanel hides it again,
            // so on each opening it reappears only if this check passes.
            ActivateRewardButton();
        }

        protected override void ActivateControls()
        {
            // Clearing the handlers first stops each from being attached twice when controls are
            // reactivated.
            DeactivateControls();

            _continueButton.OnClick += OnContinueButtonClick;
            _goToMainMenuButton.OnClick += OnGoToMainMenuButtonClick;
            _rewardButton.OnClick += RewardButtonClick;
        }

        protected override void DeactivateControls()
        {
            _continueButton.OnClick -= OnContinueButtonClick;
            _goToMainMenuButton.OnClick -= OnGoToMainMenuButtonClick;
            _rewardButton.OnClick -= RewardButtonClick;
        }

        protected override void DeactivatePanel()
        {
            ThirdPartyManager.OnRewardedFinishedCallback -= OnRewardedCallback;
            SaveDataManager.OnGemsChange -= OnGemsChangeHandler;
            _rewardButton.gameObject.SetActive(false);
        }

        private void OnGemsChangeHandler()
        {
            UpdateGems();
        }

        private void RewardButtonClick()
        {
            ThirdPartyManager.Instance.Ads.ShowRewarded();
        }

        /// <summary>
        /// When isSuccess is false, gems stay unchanged and the reward button remains visible.
        /// </summary>
        private void OnRewardedCallback(bool isSuccess)
        {
            if (isSuccess)
            {
                SaveDataManager.Instance.Gems += ThirdPartyManager.Instance.GemsPerAd;
                _rewardButton.gameObject.SetActive(false);
            }
        }

        private void ActivateRewardButton()
        {
            if (ThirdPartyManager.Instance.Ads.ShouldShowRewardButton())
            {
                _rewardButton.gameObject.SetActive(true);
                UpdateRewardGemText();
            }
        }

        private void OnContinueButtonClick()
        {
            GameManager.Instance.ContinueGame();
            GameCanvas.Instance.PanelGame.Open();
            AudioController.Instance.PlayButtonSound();
            Close();
        }

        private void OnGoToMainMenuButtonClick()
        {
            // This button resets the run, unlike the continue button, which resumes it.
            GameManager.Instance.ResetGame();
            GameCanvas.Instance.PanelMainMenu.Open();
            AudioController.Instance.PlayButtonSound();
            Close();
        }

        private void UpdateScore()
        {
            _scoreText.text = ScoreManager.Instance.CurrentScore.ToString();
        }

        private void UpdateBestScore()
        {
            _bestScoreText.text = SaveDataManager.Instance.HighestScore.ToString();
        }

        private void UpdateGems()
        {
            _gemsText.text = SaveDataManager.Instance.Gems.ToString();
        }

        private void UpdateRewardGemText()
        {
            // Example: GemsPerAd of 10 shows "+10".
            _rewardGemText.text = "+" + ThirdPartyManager.Instance.GemsPerAd.ToString();
        }
    }
}
