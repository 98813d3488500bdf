using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// Base of every menu that MenuManager opens. Its close button and Escape close it; Enter does
    /// nothing unless a menu overrides it.
    /// </summary>
    public class CommonMenu : MonoBehaviour
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private RectTransform _window;

        protected Button CloseButton => _closeButton;

        protected RectTransform WindowTransform => _window;

        public virtual bool HiddenCloseButton => false;

        public virtual bool HasCloseButton => true;

        protected virtual void Awake()
        {
            _closeButton.onClick.AddListener(OnCloseButtonClick);
        }

        protected virtual void OnEnable()
        {
            _closeButton.gameObject.SetActive(HasCloseButton && !HiddenCloseButton);
        }

        public virtual void OnCloseButtonClick()
        {
            MenuManager.Instance.CloseMenu(this);
        }

        public virtual void OnEnterPressed()
        {
        }
    }
}
