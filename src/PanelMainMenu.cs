/*
 * Main menu panel whose buttons start a game, open the shop, request the no-ads purchase, show
 * leaderboards or achievements, and toggle sound. The sound icon mirrors
 * SaveDataManager.AudioMuted and is redrawn when the panel opens and after each toggle. Buttons
 * are wired in ActivateControls and unwired in DeactivateControls. The start and shop buttons open
 * another panel and close this one, while the other buttons leave it open.
 */
using Valratra.DesignPatterns;
using Valratra.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZenreNix.ZigZag
{
    public class PanelMainMenu : ValratraPanel
    {
        [SerializeField] private ValratraButton _startGameButton;
        [SerializeField] private ValratraButton _shopButton;
        [SerializeField] private ValratraButton _noAdsButton;
        [SerializeField] private ValratraButton _leaderboardButton;
        [SerializeField] private ValratraButton _achievementButton;
        [SerializeField] private ValratraButton _soundButton;
        [SerializeField] private Image _soundIcon;
        [SerializeField] private Sprite _soundOnSprite;
        [SerializeField] private Sprite _soundOffSprite;

        protected override void ActivatePanel()
        {
            UpdateSoundIcon();
        }

        protected override void ActivateControls()
        {
            // Removing the handlers first keeps each from being attached twice when controls are
            // activated again.
            DeactivateControls();

            _startGameButton.OnClick += OnStartGameButtonClick;
            _shopButton.OnClick += OnShopButtonClick;
            _noAdsButton.OnClick += OnNoAdsButtonClick;
            _leaderboardButton.OnClick += OnLeaderboardButtonClick;
            _achievementButton.OnClick += OnAchievementsButtonClick;
            _soundButton.OnClick += OnSoundButtonClick;
        }

        protected override void DeactivateControls()
        {
            _startGameButton.OnClick -= OnStartGameButtonClick;
            _shopButton.OnClick -= OnShopButtonClick;
            _noAdsButton.OnClick -= OnNoAdsButtonClick;
            _leaderboardButton.OnClick -= OnLeaderboardButtonClick;
            _achievementButton.OnClick -= OnAchievementsButtonClick;
            _soundButton.OnClick -= OnSoundButtonClick;
        }

        /// <summary>
        /// Nothing to undo here, since this panel subscribes to no global events.
        /// </summary>
        protected override void DeactivatePanel()
        {
        }

        /// <summary>
        /// Unlike the other buttons here, start plays no button sound.
        /// </summary>
        private void OnStartGameButtonClick()
        {
            GameManager.Instance.StartGame();
            GameCanvas.Instance.PanelGame.Open();
            Close();
        }

        private void OnShopButtonClick()
        {
            GameCanvas.Instance.PanelShop.Open();
            AudioController.Instance.PlayButtonSound();
            Close();
        }

        private void OnNoAdsButtonClick()
        {
            ThirdPartyManager.Instance.InApps.PurchaseNoAds();
            AudioController.Instance.PlayButtonSound();
        }

        private void OnLeaderboardButtonClick()
        {
            ThirdPartyManager.Instance.GameServices.ShowLeaderboardUI();
            AudioController.Instance.PlayButtonSound();
        }

        private void OnAchievementsButtonClick()
        {
            ThirdPartyManager.Instance.GameServices.ShowAchievementsUI();
            AudioController.Instance.PlayButtonSound();
        }

        private void OnSoundButtonClick()
        {
            AudioController.Instance.ToggleAudio();
            AudioController.Instance.PlayButtonSound();
            // The icon is read after ToggleAudio, so it shows whatever mute state the toggle left.
            UpdateSoundIcon();
        }

        private void UpdateSoundIcon()
        {
            // A muted state shows the off sprite, and an unmuted state shows the on sprite.
            _soundIcon.sprite = SaveDataManager.Instance.AudioMuted ? _soundOffSprite : _soundOnSprite;
        }
    }
}
