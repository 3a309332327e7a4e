/*
 * Builds a path _pathWidth cells wide, one row at a time, from pooled PathElement objects parented
 * under this transform. Reset hides the active child elements and a coroutine lays _pathWidth
 * starting rows. After the game starts, each OnNewPath from the player adds a row in the direction
 * the player is moving, and CropPath releases active elements that fall too far behind. Obstacles
 * are random, but the lanes in _freeX/_prevFreeX and _freeY/_prevFreeY are kept clear, and the
 * obstacle chance cycles over time during play.
 */
using System.Collections;
using Valratra.DesignPatterns;
using UnityEngine;

namespace ZenreNix.ZigZag
{
    public class OpenPathController : MonoBehaviour
    {
        [SerializeField] private int _pathWidth = 5;

        [SerializeField] private PathElement _pathElementPrefab;

        private Vector3 _pathCurrentPosition = Vector3.zero;

        /// <summary>
        /// Lane indices in 0.._pathWidth-1 kept free of obstacles; the prev values keep the lane
        /// before the latest shift open too, so both old and new lanes stay clear.
        /// </summary>
        private int _freeX;
        private int _prevFreeX;
        private int _freeY;
        private int _prevFreeY;
        private float _obstacleProbability;

        private Pool<PathElement> _pathElementsPool;

        private void Awake()
        {
            // The pool is created in Awake, so it exists before Start runs the first reset.
            _pathElementsPool = new Pool<PathElement>(_pathElementPrefab);
        }

        private void Start()
        {
            // The first path is built before the game events are subscribed; it reads
            // GameManager.Instance, so GameManager must already exist here.
            OnResetGame();

            GameManager.OnStartGame += OnStartGame;
            GameManager.OnEndGame += OnEndGame;
            GameManager.OnContinueGame += OnContinueGame;
            GameManager.OnResetGame += OnResetGame;
        }

        private void OnStartGame()
        {
            GameManager.Instance.PlayerController.OnNewPath += OnPlayerNewPathHandler;
            StartCoroutine(ObstacleProbabilityCoroutine());
        }

        private void OnEndGame()
        {
            GameManager.Instance.PlayerController.OnNewPath -= OnPlayerNewPathHandler;
        }

        private void OnContinueGame()
        {
            GameManager.Instance.PlayerController.OnNewPath += OnPlayerNewPathHandler;
        }

        private void OnResetGame()
        {
            GameManager.Instance.PlayerController.OnNewPath -= OnPlayerNewPathHandler;

            // GetComponentsInChildren without includeInactive returns only elements on active
            // GameObjects.
            var pathElements = transform.GetComponentsInChildren<PathElement>();
            foreach (var pe in pathElements)
            {
                pe.transform.localPosition = Vector3.zero;
                pe.Deactivate();
            }

            _pathCurrentPosition = Vector3.zero;
            _obstacleProbability = 0.2f;

            // Stops both the initial-path coroutine and the obstacle probability cycle before the
            // new initial path starts.
            StopAllCoroutines();
            StartCoroutine(GenerateInitialPath());
        }

        private IEnumerator GenerateInitialPath()
        {
            // x starts at -1, so the first forward row moves it to 0; with width 5 each row covers
            // z 4 down to 0, giving a 5x5 starting block at x 0..4.
            _pathCurrentPosition = new Vector3(-1, 0, _pathWidth - 1);
            for (var i = 0; i < _pathWidth; ++i)
            {
                GenerateNextPathRow(true, 0.1f);

                yield return new WaitForSeconds(0.1f);
            }
        }

        private void OnPlayerNewPathHandler()
        {
            GenerateNextPathRow(GameManager.Instance.PlayerController.MovingForward);
        }

        /// <summary>
        /// Forward advances x and lays the row along z below the current z; otherwise z advances
        /// and the row runs along x. Example: at (4,0,4), non-forward moves to z 5 and fills x 4..0
        /// there.
        /// </summary>
        private void GenerateNextPathRow(bool forward, float gemProb = 0.1f)
        {
            if (forward)
            {
                _pathCurrentPosition.x++;
            }
            else
            {
                _pathCurrentPosition.z++;
            }

            for (var i = 0; i < _pathWidth; i++)
            {
                var pe = _pathElementsPool.Get();
                // The element is hidden while it is reparented and moved; Activate then applies
                // gem and obstacle.
                pe.gameObject.SetActive(false);
                pe.transform.parent = transform;
                pe.transform.localPosition = _pathCurrentPosition -
                                             (forward
                                                 ? new Vector3(0, 0, i)
                                                 : new Vector3(i, 0, 0));
                // Gems appear only once both current coordinates exceed 1, which keeps the
                // starting corner free of gems.
                var placedGem = _pathCurrentPosition.x > 1 && _pathCurrentPosition.z > 1 &&
                                Random.Range(0f, 1f) < gemProb;
                var placedObstacle = ShouldObstacleBePlaced(placedGem, pe.transform.localPosition);
                pe.Activate(placedGem, placedObstacle);
            }

            // Cropping runs after the row is placed, so it measures against the new current
            // position.
            CropPath();

            // The free lane stays put 60% of the time and otherwise shifts by one, wrapping: with
            // width 5, lane 4 becomes 0.
            if (forward)
            {
                _prevFreeX = _freeX;
                _freeX += Random.Range(0f, 1f) < 0.6f ? 0 : 1;
                _freeX %= _pathWidth;
            }
            else
            {
                _prevFreeY = _freeY;
                _freeY += Random.Range(0f, 1f) < 0.6f ? 0 : 1;
                _freeY %= _pathWidth;
            }
        }

        /// <summary>
        /// A cell gets no obstacle if it holds a gem, lies in the x&lt;2, z&lt;2 corner, or sits on
        /// a free lane. Example: width 5 and _freeX 2, so a cell at z 7 gives 7 % 5 = 2 and stays
        /// clear.
        /// </summary>
        private bool ShouldObstacleBePlaced(bool placedGem, Vector3 pos)
        {
            if (placedGem)
            {
                return false;
            }

            if (pos.x < 2 && pos.z < 2)
            {
                return false;
            }

            if (pos.z % _pathWidth == _freeX ||
                pos.z % _pathWidth == _prevFreeX ||
                pos.x % _pathWidth == _freeY ||
                pos.x % _pathWidth == _prevFreeY)
            {
                return false;
            }

            return Random.Range(0f, 1f) < _obstacleProbability;
        }

        /// <summary>
        /// Cycles the chance through 0.2 for 5 s, 0.5 for 2 s, 0.1 for 2 s, 0.2 for 2 s and 0.8 for
        /// 1 s, which repeats every 12 s until a reset stops it.
        /// </summary>
        private IEnumerator ObstacleProbabilityCoroutine()
        {
            while (true)
            {
                _obstacleProbability = 0.2f;
                yield return new WaitForSeconds(5);
                _obstacleProbability = 0.5f;
                yield return new WaitForSeconds(2);
                _obstacleProbability = 0.1f;
                yield return new WaitForSeconds(2);
                _obstacleProbability = 0.2f;
                yield return new WaitForSeconds(2);
                _obstacleProbability = 0.8f;
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// An active element is kept only while both its world x and z exceed the current position
        /// minus _pathWidth. Example: at (10,0,8) with width 5, it is kept only if x &gt; 5 and z
        /// &gt; 3. Any other element is deactivated and returned to the pool in the callback.
        /// </summary>
        private void CropPath()
        {
            var pathElements = transform.GetComponentsInChildren<PathElement>();
            foreach (var pe in pathElements)
            {
                // Elements that are already deactivated are skipped, so they are not released
                // again.
                if (!pe.IsActive)
                {
                    continue;
                }

                if (pe.transform.position.x > _pathCurrentPosition.x - _pathWidth &&
                    pe.transform.position.z > _pathCurrentPosition.z - _pathWidth)
                {
                    continue;
                }

                pe.Deactivate(true, () => { _pathElementsPool.Release(pe); });
            }
        }
    }
}
