using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Opens menus from their prefabs, "Prefabs/&lt;Type&gt;", over the screens: a menu is made when it
    /// opens and destroyed when it closes, so there is one instance of each at most. Enter, and Escape
    /// where it has a close button, go to the top menu, or to the active screen when no menu is open.
    /// </summary>
    public class MenuManager : MonoBehaviour
    {
        private readonly List<CommonMenu> _opened = new List<CommonMenu>();

        public static MenuManager Instance { get; private set; }

        public event Action<CommonMenu> MenuOpened = m => { };
        public event Action<CommonMenu> MenuClosed = m => { };

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            MenuOpened = m => { };
            MenuClosed = m => { };
        }

        private void Update()
        {
            var enter = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter);
            var escape = Input.GetKeyDown(KeyCode.Escape);
            if (!enter && !escape)
            {
                return;
            }

            _opened.RemoveAll(x => x == null);
            var top = _opened.LastOrDefault();
            if (top != null)
            {
                if (enter)
                {
                    top.OnEnterPressed();
                }
                else if (top.HasCloseButton)
                {
                    top.OnCloseButtonClick();
                }
            }
            else if (ScreenManager.Instance != null)
            {
                ScreenManager.Instance.SendKey(enter);
            }
        }

        public T OpenMenu<T>() where T : CommonMenu
        {
            var menu = GetOpenedMenu<T>();
            if (menu == null)
            {
                menu = Instantiate(Resources.Load<T>("Prefabs/" + typeof(T).Name), ScreenManager.CanvasTransform, false);
                menu.name = typeof(T).Name;
            }

            _opened.Remove(menu);
            _opened.Add(menu);
            menu.transform.SetAsLastSibling();
            menu.gameObject.SetActive(true);
            MenuOpened(menu);
            return menu;
        }

        public void CloseMenu<T>() where T : CommonMenu => CloseMenu(GetOpenedMenu<T>());

        public void CloseMenu(CommonMenu menu)
        {
            if (menu == null || !_opened.Remove(menu))
            {
                return;
            }

            menu.gameObject.SetActive(false);
            Destroy(menu.gameObject);
            MenuClosed(menu);
        }

        public T GetOpenedMenu<T>() where T : CommonMenu => _opened.OfType<T>().FirstOrDefault(x => x != null);

        public int GetOpenedMenusCount() => _opened.Count(x => x != null);

        public bool IsAnyMenuOpened(Type except = null) => _opened.Any(x => x != null && x.GetType() != except);
    }
}
