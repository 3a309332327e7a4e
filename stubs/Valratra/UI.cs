// Working replacement of the Valratra library's UI pieces used by this game: a panel that opens
// and closes through four hooks, and a button that raises events on pointer down and click.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Valratra.UI
{
    public abstract class ValratraPanel : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        public void Open()
        {
            gameObject.SetActive(true);
            ActivatePanel();
            ActivateControls();
        }

        public void Close()
        {
            DeactivateControls();
            DeactivatePanel();
            gameObject.SetActive(false);
        }

        protected abstract void ActivatePanel();
        protected abstract void ActivateControls();
        protected abstract void DeactivateControls();
        protected abstract void DeactivatePanel();
    }

    public class ValratraButton : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
    {
        public event Action OnDown = () => { };
        public event Action OnClick = () => { };

        public Button Button => GetComponent<Button>();

        public void OnPointerDown(PointerEventData eventData)
        {
            if (Button.interactable)
            {
                OnDown();
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Button.interactable)
            {
                OnClick();
            }
        }
    }
}
