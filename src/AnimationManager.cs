/*
 * Switches the character's running animation and shadow on or off in response to GameManager's
 * static start, end, continue and reset events, subscribing while enabled.
 */
using UnityEngine;

namespace ZenreNix.ZigZag
{
public class AnimationManager : MonoBehaviour
{

    private Animator _animator;

    [SerializeField]
    private GameObject _shadow;

    /// <summary>
    /// Hashed once so each SetBool call skips the string lookup.
    /// </summary>
    private int _isRunningHash = Animator.StringToHash("isRunning");

    private void Awake()
    {
        // Awake runs before OnEnable, so the Animator is cached before any event can reach a
        // handler.
        _animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        GameManager.OnStartGame += OnStartGame;
        GameManager.OnEndGame += OnEndGame;
        GameManager.OnContinueGame += OnContinueGame;
        GameManager.OnResetGame += OnResetGame;
    }

    private void OnDisable()
    {
        // Static events would otherwise keep calling handlers on a disabled or destroyed
        // component.
        GameManager.OnStartGame -= OnStartGame;
        GameManager.OnEndGame -= OnEndGame;
        GameManager.OnContinueGame -= OnContinueGame;
        GameManager.OnResetGame -= OnResetGame;
    }

    private void OnStartGame()
    {
        _animator.SetBool(_isRunningHash, true);
    }

    private void OnEndGame()
    {
        _animator.SetBool(_isRunningHash, false);
        _shadow.SetActive(false);
    }

    private void OnContinueGame()
    {
        _animator.SetBool(_isRunningHash, true);
        _shadow.SetActive(true);
    }

    private void OnResetGame()
    {
        // Only the shadow is restored; the running flag stays false from OnEndGame until the next
        // start.
        _shadow.SetActive(true);
    }

}
}
