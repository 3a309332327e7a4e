/*
 * Raises the static OnInputDown event for a screen tap; its empty default handler lets it fire
 * with no subscribers.
 */
using System;

namespace ZenreNix.ZigZag
{
    public class InputManager : Valratra.DesignPatterns.SingletonMonobehaviour<InputManager>
    {
        public static event Action OnInputDown = () => { };
        public void TapScreenButton()
        {
            OnInputDown();
        }
    }
}
