/*
 * Moves the hero straight along +x or +z while a round runs and flips the direction on each input.
 * Round state comes from GameManager's static events and InputManager.OnInputDown, which are
 * subscribed only while the component is enabled. Each time the rounded cell changes, EnterCell
 * looks for an active tile there. A safe tile records its position, adds a taken gem to the saved
 * gems and raises OnNewPath; a missing or obstacle tile ends the round. Continue returns the hero
 * to the last safe tile, and reset returns it to the origin facing +x.
 */
using System;
using UnityEngine;

namespace ZenreNix.ZigZag
{
    public class PlayerController : MonoBehaviour
    {
        public event Action OnNewPath = () => { };

        [SerializeField] private float _speed = 3f;

        private bool _running;
        /// <summary>
        /// These hold the hero's rounded cell, kept in step with the position by MoveTo and
        /// compared before and after each step. At speed 3 the hero moves 0.05 per frame, so a step
        /// from x of about 0.45 to 0.55 changes _cellX from 0 to 1 and runs EnterCell.
        /// </summary>
        private int _cellX;
        private int _cellZ;
        private Vector3 _lastTilePosition;

        /// <summary>
        /// True runs along +x, false along +z.
        /// </summary>
        public bool MovingForward { get; private set; } = true;

        private void OnEnable()
        {
            GameManager.OnStartGame += OnStartGame;
            GameManager.OnEndGame += OnEndGame;
            GameManager.OnContinueGame += OnContinueGame;
            GameManager.OnResetGame += OnResetGame;
            InputManager.OnInputDown += OnInputDown;
        }

        private void OnDisable()
        {
            GameManager.OnStartGame -= OnStartGame;
            GameManager.OnEndGame -= OnEndGame;
            GameManager.OnContinueGame -= OnContinueGame;
            GameManager.OnResetGame -= OnResetGame;
            InputManager.OnInputDown -= OnInputDown;
        }

        private void OnStartGame()
        {
            _running = true;
        }

        private void OnEndGame()
        {
            _running = false;
        }

        private void OnContinueGame()
        {
            // Restoring through MoveTo also resets the cell, so the hero starts on the last safe
            // tile without running EnterCell until it leaves that cell.
            MoveTo(_lastTilePosition);
            _running = true;
        }

        private void OnResetGame()
        {
            MovingForward = true;
            MoveTo(Vector3.zero);
        }

        private void OnInputDown()
        {
            if (_running)
            {
                MovingForward = !MovingForward;
            }
        }

        private void Update()
        {
            if (!_running)
            {
                return;
            }

            var direction = MovingForward ? new Vector3(1, 0, 0) : new Vector3(0, 0, 1);
            var cellX = _cellX;
            var cellZ = _cellZ;
            MoveTo(transform.localPosition + direction * (_speed * Time.deltaTime));
            if (_cellX != cellX || _cellZ != cellZ)
            {
                EnterCell();
            }
        }

        /// <summary>
        /// No tile under the hero, or one holding an obstacle, ends the round.
        /// </summary>
        private void EnterCell()
        {
            foreach (var pe in FindObjectsOfType<PathElement>())
            {
                var position = pe.transform.position;
                if (!pe.IsActive || Mathf.RoundToInt(position.x) != _cellX || Mathf.RoundToInt(position.z) != _cellZ)
                {
                    continue;
                }

                if (pe.HasObstacle)
                {
                    break;
                }

                if (pe.TakeGem())
                {
                    SaveDataManager.Instance.Gems++;
                }

                _lastTilePosition = position;
                OnNewPath();
                return;
            }

            GameManager.Instance.EndGame();
        }

        private void MoveTo(Vector3 position)
        {
            transform.localPosition = position;
            _cellX = Mathf.RoundToInt(position.x);
            _cellZ = Mathf.RoundToInt(position.z);
        }
    }
}
