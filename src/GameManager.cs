/*
 * Turns StartGame, EndGame, ContinueGame and ResetGame into static events that PlayerController
 * and ScoreManager subscribe to; the class keeps no round state itself. Each event starts with an
 * empty handler, so raising one with no subscribers does not throw.
 */
using System;
using Valratra.DesignPatterns;
using UnityEngine;

namespace ZenreNix.ZigZag
{
    public class GameManager : SingletonMonobehaviour<GameManager>
    {
        public static event Action OnStartGame = () => { };
        public static event Action OnEndGame = () => { };
        public static event Action OnContinueGame = () => { };
        public static event Action OnResetGame = () => { };

        [SerializeField] private PlayerController _playerController;

        public PlayerController PlayerController => _playerController;

        public void StartGame()
        {
            OnStartGame();
        }

        public void EndGame()
        {
            OnEndGame();
        }

        public void ContinueGame()
        {
            OnContinueGame();
        }

        public void ResetGame()
        {
            OnResetGame();
        }
    }
}
