/*
 * Base screen that keeps the ScreenManager passed to Init and offers empty Enter and Escape hooks
 * for subclasses.
 */
using UnityEngine;

namespace AlvoRo {
    public class CommonScreen : MonoBehaviour {
        protected ScreenManager ScreenManager;

        public virtual void Init(ScreenManager scrManager) {
            ScreenManager = scrManager;
        }

        public virtual void OnEnterPressed() { }

        public virtual void OnEscapePressed() { }
    }
}
