/*
 * One tile of the path, with gem and obstacle children that Activate switches on or off.
 * Deactivate either hides the tile at once or sinks it first. PlayerController takes the gem and
 * ends the round on HasObstacle. Callers test IsActive, not the object's active state, so a
 * sinking tile stops counting as ground before it disappears.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ZenreNix.ZigZag
{
    public class PathElement : MonoBehaviour
    {
        [SerializeField] private GameObject _gem;
        [SerializeField] private GameObject _obstacle;
        [SerializeField] private float _sinkTime = 0.5f;
        [SerializeField] private float _sinkSpeed = 4f;

        public bool IsActive { get; private set; }
        public bool HasObstacle => _obstacle.activeSelf;

        public void Activate(bool gem, bool obstacle = false)
        {
            gameObject.SetActive(true);
            _gem.SetActive(gem);
            _obstacle.SetActive(obstacle);
            IsActive = true;
        }

        /// <summary>
        /// IsActive drops at once; onDeactivated runs once the tile is hidden.
        /// </summary>
        public void Deactivate(bool animated = false, Action onDeactivated = null)
        {
            IsActive = false;
            if (animated)
            {
                StartCoroutine(Sink(onDeactivated));
            }
            else
            {
                Hide(onDeactivated);
            }
        }

        public bool TakeGem()
        {
            var hadGem = _gem.activeSelf;
            _gem.SetActive(false);
            return hadGem;
        }

        private IEnumerator Sink(Action onDeactivated)
        {
            // With the default values and 1/60-second frames, this loop runs about 30 frames and
            // lowers the tile by about 2 units before Hide.
            for (var time = 0f; time < _sinkTime; time += Time.deltaTime)
            {
                transform.localPosition -= new Vector3(0, _sinkSpeed * Time.deltaTime, 0);
                yield return null;
            }

            Hide(onDeactivated);
        }

        private void Hide(Action onDeactivated)
        {
            gameObject.SetActive(false);
            onDeactivated?.Invoke();
        }
    }
}
