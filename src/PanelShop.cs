/*
 * Shop panel for browsing heroes and buying or selecting one with gems. _selectedHeroIndex follows
 * the hero on display: the left and right buttons wrap it around HeroesCount and move
 * PlayerSelection in step. The buy button selects an owned hero, buys and selects an affordable
 * one, or plays an error sound. UpdateBuyButton then rebuilds the label, price colour and
 * interactable state. Closing the panel returns PlayerSelection to the saved CurrentHero, so
 * browsing alone leaves the hero in use unchanged.
 */
using Valratra.DesignPatterns;
using Valratra.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZenreNix.ZigZag
{
    public class PanelShop : ValratraPanel
    {
        [SerializeField] private Text _gemsText;
        [SerializeField] private Text _buyButtonBoughtText;
        [SerializeField] private Text _buyButtonPriceText;
        [SerializeField] private Image _buyButtonGemImage;
        [SerializeField] private ValratraButton _leftButton;
        [SerializeField] private ValratraButton _rightButton;
        [SerializeField] private ValratraButton _buyButton;
        [SerializeField] private ValratraButton _backButton;

        /// <summary>
        /// Index of the hero on display, 0..HeroesCount-1, kept in step with PlayerSelection's
        /// moves rather than read from it.
        /// </summary>
        private int _selectedHeroIndex;
        private Color _priceOriginalColor;

        protected override void Awake()
        {
            base.Awake();
            // The price text's designed colour is saved here, so it can be restored after turning
            // red for an unaffordable hero.
            _priceOriginalColor = _buyButtonPriceText.color;
        }

        protected override void ActivatePanel()
        {
            // Each opening starts browsing from the saved hero.
            _selectedHeroIndex = SaveDataManager.Instance.CurrentHero;
            SaveDataManager.OnGemsChange += OnGemsChangeHandler;
            UpdateCurrentGems();
            UpdateBuyButton();
        }

        protected override void ActivateControls()
        {
            DeactivateControls();

            _leftButton.OnClick += OnLeftButtonClick;
            _rightButton.OnClick += OnRightButtonClick;
            _buyButton.OnClick += OnBuyButtonClick;
            _backButton.OnClick += OnBackButtonClick;
        }

        protected override void DeactivateControls()
        {
            _leftButton.OnClick -= OnLeftButtonClick;
            _rightButton.OnClick -= OnRightButtonClick;
            _buyButton.OnClick -= OnBuyButtonClick;
            _backButton.OnClick -= OnBackButtonClick;
        }

        protected override void DeactivatePanel()
        {
            SaveDataManager.OnGemsChange -= OnGemsChangeHandler;
            PlayerSelection.Instance.SelectPlayer(SaveDataManager.Instance.CurrentHero);
        }

        private void OnGemsChangeHandler()
        {
            UpdateCurrentGems();
        }

        private void OnLeftButtonClick()
        {
            // Wraps to the last hero: with 4 heroes, 0 - 1 becomes 3.
            _selectedHeroIndex--;
            if (_selectedHeroIndex < 0)
            {
                _selectedHeroIndex = PlayerSelection.Instance.HeroesCount - 1;
            }

            PlayerSelection.Instance.MoveToLeftPlayer();
            UpdateBuyButton();
            AudioController.Instance.PlayButtonSound();
        }

        private void OnRightButtonClick()
        {
            // Wraps to the first hero: with 4 heroes, 3 + 1 becomes 0.
            _selectedHeroIndex++;
            if (_selectedHeroIndex > PlayerSelection.Instance.HeroesCount - 1)
            {
                _selectedHeroIndex = 0;
            }

            PlayerSelection.Instance.MoveToRightPlayer();
            UpdateBuyButton();
            AudioController.Instance.PlayButtonSound();
        }

        private void OnBuyButtonClick()
        {
            // An owned hero is just selected. A new hero is bought only if affordable, and
            // otherwise the error sound plays. The buy branch plays no button sound here.
            if (IsHeroBought(_selectedHeroIndex))
            {
                SelectHero(_selectedHeroIndex);
                SaveDataManager.Instance.Save();
                UpdateBuyButton();
                AudioController.Instance.PlayButtonSound();
            }
            else if (CanPayHero(_selectedHeroIndex))
            {
                // The order is pay, select, save, so the gem deduction, ownership and selection
                // are written in a single Save.
                PayHero(_selectedHeroIndex);
                SelectHero(_selectedHeroIndex);
                SaveDataManager.Instance.Save();
                UpdateBuyButton();
            }
            else
            {
                AudioController.Instance.PlayErrorSound();
            }
        }

        private void OnBackButtonClick()
        {
            GameCanvas.Instance.PanelMainMenu.Open();
            AudioController.Instance.PlayButtonSound();
            Close();
        }

        private void UpdateCurrentGems()
        {
            _gemsText.text = SaveDataManager.Instance.Gems.ToString();
        }

        private bool IsHeroBought(int heroIndex)
        {
            // Indexes BoughtHeroes directly, so heroIndex must be within its length.
            return SaveDataManager.Instance.BoughtHeroes[heroIndex];
        }

        private bool CanPayHero(int heroIndex)
        {
            // Having exactly the price counts as affordable: 50 gems buy a 50-gem hero, leaving 0.
            return SaveDataManager.Instance.Gems >= GetHeroPrice(heroIndex);
        }

        private void PayHero(int heroIndex)
        {
            // The price is subtracted after CanPayHero has approved it, so gems do not go below
            // zero.
            SaveDataManager.Instance.Gems -= GetHeroPrice(heroIndex);
            SaveDataManager.Instance.BoughtHeroes[heroIndex] = true;
            AchievementsManager.Instance.CheckAllHeroesAchievement();
        }

        private int GetHeroPrice(int heroIndex)
        {
            return PlayerSelection.Instance.GetPriceForHero(heroIndex);
        }

        private void SelectHero(int heroIndex)
        {
            // Reads _selectedHeroIndex rather than its argument; both callers pass that same
            // value.
            SaveDataManager.Instance.CurrentHero = _selectedHeroIndex;
        }

        /// <summary>
        /// An owned hero in use shows "IN USE" with the button disabled. An owned hero not in use
        /// shows "USE" with the button enabled. An unowned hero shows its price with the button
        /// still enabled, and the price turns red when gems fall short, so a click then gives the
        /// error sound.
        /// </summary>
        private void UpdateBuyButton()
        {
            var isBought = IsHeroBought(_selectedHeroIndex);

            _buyButtonBoughtText.gameObject.SetActive(isBought);
            _buyButtonPriceText.gameObject.SetActive(!isBought);
            _buyButtonGemImage.gameObject.SetActive(!isBought);

            if (isBought)
            {
                if (_selectedHeroIndex == SaveDataManager.Instance.CurrentHero)
                {
                    _buyButtonBoughtText.text = "IN USE";
                    _buyButton.Button.interactable = false;
                    // The Button tints only its target graphic, so the label's alpha is set by
                    // hand to match the disabled tint.
                    ChangeTextAlpha(_buyButtonBoughtText, _buyButton.Button.colors.disabledColor.a);
                }
                else
                {
                    _buyButtonBoughtText.text = "USE";
                    _buyButton.Button.interactable = true;
                    ChangeTextAlpha(_buyButtonBoughtText, _buyButton.Button.colors.normalColor.a);
                }
            }
            else
            {
                _buyButtonPriceText.text = GetHeroPrice(_selectedHeroIndex).ToString();

                _buyButton.Button.interactable = true;
                if (CanPayHero(_selectedHeroIndex))
                {
                    _buyButtonPriceText.color = _priceOriginalColor;
                }
                else
                {
                    _buyButtonPriceText.color = Color.red;
                }
            }
        }

        private void ChangeTextAlpha(Text t, float a)
        {
            // Color is a struct, so it is copied, edited and assigned back.
            var c = t.color;
            c.a = a;
            t.color = c;
        }
    }
}
