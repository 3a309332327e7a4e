/*
 * Counts the tiles walked in the current round, one for each OnNewPath from the player, and sets
 * the count back to zero on reset. At round end it stores and reports a new best, then saves. Each
 * change to the score raises OnScoreChange.
 */
using System;
using Valratra.DesignPatterns;

namespace ZenreNix.ZigZag
{
    public class ScoreManager : SingletonMonobehaviour<ScoreManager>
    {
        public static event Action OnScoreChange = () => { };

        private int _currentScore;

        public int CurrentScore
        {
            get => _currentScore;
            private set
            {
                _currentScore = value;
                OnScoreChange();
            }
        }

        /// <summary>
        /// Subscribed at load, before the game panel subscribes on opening, so the best score is
        /// stored before the game over panel reads it.
        /// </summary>
        private void OnEnable()
        {
            GameManager.Instance.PlayerController.OnNewPath += OnNewPath;
            GameManager.OnEndGame += OnEndGame;
            GameManager.OnResetGame += OnResetGame;
        }

        private void OnDisable()
        {
            GameManager.Instance.PlayerController.OnNewPath -= OnNewPath;
            GameManager.OnEndGame -= OnEndGame;
            GameManager.OnResetGame -= OnResetGame;
        }

        private void OnNewPath()
        {
            CurrentScore++;
        }

        private void OnResetGame()
        {
            CurrentScore = 0;
        }

        private void OnEndGame()
        {
            // The comparison is strictly greater, so equalling the best neither stores it nor
            // reports it.
            if (CurrentScore > SaveDataManager.Instance.HighestScore)
            {
                SaveDataManager.Instance.HighestScore = CurrentScore;
                ThirdPartyManager.Instance.GameServices.ReportScore(CurrentScore);
            }

            // Saving on every round end also writes the gems collected during the round, even
            // without a new best.
            SaveDataManager.Instance.Save();
        }
    }
}
