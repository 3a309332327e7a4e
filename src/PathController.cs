/*
 * Builds a one-cell-wide zigzag path from fixed pools of PathElement and tree objects created in
 * Awake and reused round-robin. A reset hides everything, rewinds both pool indices and the start
 * position, then a coroutine lays two cells along x, two along z and _initialPathLength random
 * cells. During play, each player OnNewPath adds one cell. Each new cell may carry a gem and may
 * get a tree beside it, on alternating sides. Because reuse is circular, the oldest cell moves to
 * the front once _pathPoolSize cells exist, so the pool size bounds the visible path length.
 */
using System.Collections;
using System.Collections.Generic;
using Valratra.DesignPatterns;
using UnityEngine;

namespace ZenreNix.ZigZag
{
    public class PathController : MonoBehaviour
    {
        [SerializeField] private PathElement _pathElementPrefab;
        [SerializeField] private int _initialPathLength = 15;
        /// <summary>
        /// Must be above zero, because GetNextPathElement reads and wraps within this pool.
        /// </summary>
        [SerializeField] private int _pathPoolSize;

        [SerializeField] private GameObject _treePrefab;
        [SerializeField] private int _treePoolSize = 30;

        private List<PathElement> _pathElementsPool;
        private int _pathElementsPoolIndex = 0;

        private List<GameObject> _treesPool;
        private int _treePoolIndex = 0;

        /// <summary>
        /// Each new cell has a 50% chance of a tree.
        /// </summary>
        private float _treeProb = 0.5f;
        private bool _treePlaceRight = true;
        /// <summary>
        /// The y offset is drawn within ±3 before truncation.
        /// </summary>
        private float _treeMaxY = 3f;
        /// <summary>
        /// Random side offset range of 2 to 12 on one axis, with a fixed offset of 3 on the other.
        /// </summary>
        private float _treeMaxRnd = 12f;
        private float _treeMinRnd = 2f;
        private float _treeFixed = 3f;

        /// <summary>
        /// The four yaw angles a placed tree can get.
        /// </summary>
        private List<Vector3> _rotationsList = new List<Vector3>
            {
                new Vector3(0, 0, 0),
                new Vector3(0, 90, 0),
                new Vector3(0, 180, 0),
                new Vector3(0, 270, 0)
            }
        ;

        private Vector3 _pathCurrentPosition = Vector3.zero;

        private void Awake()
        {
            // Both pools are built first, because OnResetGame indexes into them. It also reads
            // GameManager.Instance, which must exist by Awake.
            InstantiateElementsPool();
            OnResetGame();
        }

        private void Start()
        {
            GameManager.OnStartGame += OnStartGame;
            GameManager.OnEndGame += OnEndGame;
            GameManager.OnContinueGame += OnContinueGame;
            GameManager.OnResetGame += OnResetGame;
        }

        private void OnStartGame()
        {
            GameManager.Instance.PlayerController.OnNewPath += OnPlayerNewPathHandler;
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

            // Loops to the configured sizes, which equal the pool counts because the pools were
            // built with them.
            for (int i = 0; i < _pathPoolSize; i++)
            {
                var pe = _pathElementsPool[i];
                pe.transform.localPosition = Vector3.zero;
                pe.Deactivate();
            }

            _pathElementsPoolIndex = 0;

            for (int i = 0; i < _treePoolSize; i++)
            {
                var tree = _treesPool[i];
                tree.transform.localPosition = Vector3.zero;
                tree.SetActive(false);
            }

            _treePoolIndex = 0;

            _pathCurrentPosition = Vector3.zero;

            StopAllCoroutines();
            StartCoroutine(GenerateInitialPath());
        }

        private void OnPlayerNewPathHandler()
        {
            GenerateNextPathElement();
        }

        private void InstantiateElementsPool()
        {
            _pathElementsPool = new List<PathElement>();

            for (int i = 0; i < _pathPoolSize; ++i)
            {
                var pe = Instantiate(_pathElementPrefab);
                pe.transform.SetParent(transform);
                pe.Deactivate();
                _pathElementsPool.Add(pe);
            }

            _treesPool = new List<GameObject>();

            for (int i = 0; i < _treePoolSize; ++i)
            {
                var tree = Instantiate(_treePrefab);
                tree.transform.SetParent(transform);
                tree.SetActive(false);
                _treesPool.Add(tree);
            }
        }

        /// <summary>
        /// From the origin this places (0,0,0) and (1,0,0), then (2,0,0) and (2,0,1), leaving
        /// random growth to start at (2,0,2). The initial cells use a 0.4 gem chance instead of the
        /// default 0.2.
        /// </summary>
        private IEnumerator GenerateInitialPath()
        {
            for (var i = 0; i < 2; ++i)
            {
                var pe = GetNextPathElement();
                pe.transform.localPosition = _pathCurrentPosition;
                pe.Activate(false, false);
                _pathCurrentPosition.x++;
                yield return new WaitForSeconds(0.1f);
            }

            for (var i = 0; i < 2; ++i)
            {
                var pe = GetNextPathElement();
                pe.transform.localPosition = _pathCurrentPosition;
                pe.Activate(false, false);
                _pathCurrentPosition.z++;
                yield return new WaitForSeconds(0.1f);
            }

            for (var i = 0; i < _initialPathLength; ++i)
            {
                GenerateNextPathElement(0.4f);
                yield return new WaitForSeconds(0.1f);
            }
        }

        private void GenerateNextPathElement(float gemProb = 0.2f)
        {
            var pe = GetNextPathElement();
            pe.transform.localPosition = _pathCurrentPosition;
            pe.Activate(Random.Range(0f, 1f) < gemProb);

            if (ShouldPlaceTree())
            {
                PlaceTree();
            }

            // The next position moves +x or +z with equal chance, so each new cell touches the
            // previous one.
            if (Random.Range(0f, 1f) < 0.5f)
            {
                _pathCurrentPosition.x++;
            }
            else
            {
                _pathCurrentPosition.z++;
            }
        }

        private PathElement GetNextPathElement()
        {
            var pe = _pathElementsPool[_pathElementsPoolIndex];

            // The index wraps circularly: with 20 elements, index 19 is followed by 0.
            _pathElementsPoolIndex = (_pathElementsPoolIndex + 1) % _pathElementsPool.Count;

            return pe;
        }

        private bool ShouldPlaceTree()
        {
            return Random.Range(0f, 1f) < _treeProb;
        }

        private void PlaceTree()
        {
            var tree = _treesPool[_treePoolIndex];

            // Turning the tree off then on makes Unity run its OnDisable and OnEnable even if it
            // was already active.
            tree.SetActive(false);
            tree.SetActive(true);
            tree.transform.localEulerAngles = _rotationsList[Random.Range(0, _rotationsList.Count)];

            tree.transform.SetParent(transform);
            Vector3 pos = _pathCurrentPosition;
            // The side flips on every tree. On the right side, x gains 2 to 12 and z loses 3; on
            // the left, x loses 3 and z gains 2 to 12. Example: cell (5,0,7), right side, a draw
            // of 4.5 gives (9.5, y, 4).
            _treePlaceRight = !_treePlaceRight;
            pos.x += _treePlaceRight ? Random.Range(_treeMinRnd, _treeMaxRnd) : -_treeFixed;
            pos.z += _treePlaceRight ? -_treeFixed : Random.Range(_treeMinRnd, _treeMaxRnd);

            // Casting to int truncates toward zero, so the offset is a whole number, mostly -2 to
            // 2, and any draw within (-1,1) gives 0.
            pos.y += (int) Random.Range(-_treeMaxY, _treeMaxY);

            tree.transform.localPosition = pos;
            // Uniform scale between 0.7 and 1.3.
            tree.transform.localScale = Vector3.one * Random.Range(0.7f, 1.3f);

            // Trees are reused circularly, so the oldest one moves once _treePoolSize trees have
            // been placed.
            _treePoolIndex = (_treePoolIndex + 1) % _treesPool.Count;
        }
    }
}
