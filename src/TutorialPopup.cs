/*
 * Modal tutorial popup that points at a target rectangle, shows a localized message with a
 * character image, and closes on a click. Init sets up the content, activates the object and
 * starts a fade-in; clicks are ignored while a fade is running. On closing it fades out,
 * deactivates itself, clears IsBusy and marks the tutorial as passed in PlayerPrefs. When the
 * settings allow it, the closing click is also passed to whatever UI lies under the cursor.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine.SceneManagement;

namespace AlvoRo
{
    public class TutorialPopup : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private RectTransform _pointer;
        [SerializeField] private Image _girlImage;
        [SerializeField] private Sprite[] _girls;

        /// <summary>
        /// True while a fade is running; clicks are ignored meanwhile, so a hide cannot start
        /// during a fade.
        /// </summary>
        private bool _locked;
        private TutorialSettings _settings;
        private GraphicRaycaster _raycaster;

        /// <summary>
        /// Stays true from the start of the fade-in until the fade-out has finished.
        /// </summary>
        public bool IsBusy { get; private set; }

        public void Init(TutorialSettings settings, RectTransform target)
        {
            // pointer
            _pointer.CopySizeAndPositionFrom(target);

            // message
            _settings = settings;
            _text.text = Singleton<LocalizationManager>.Instance.Get(settings.TextId);

            // girl
            _girlImage.sprite = _girls[settings.GirlIndex];
            // GirlIndex picks an entry from _girls, so it must be a valid index into that array.
            _girlImage.SetNativeSize();

            // The object is activated before StartCoroutine, which cannot start a coroutine on an
            // inactive object.
            gameObject.SetActive(true);
            StartCoroutine(ShowCoroutine());
        }

        private void Start()
        {
            _raycaster = FindObjectOfType<GraphicRaycaster>();
        }

        private IEnumerator ShowCoroutine()
        {
            IsBusy = true;
            _canvasGroup.blocksRaycasts = true;
            _locked = true;

            // Shows at once when the settings ask for it or the popup is already fully opaque;
            // otherwise fades in over 0.75s.
            if (_settings.InstantShow || _canvasGroup.alpha >= 1f)
            {
                _canvasGroup.DOKill();
                _canvasGroup.alpha = 1f;
            }
            else
            {
                yield return _canvasGroup.DOFade(1f, 0.75f).SetEase(Ease.Linear).WaitForCompletion();
            }
            _locked = false;
        }

        private IEnumerator HideCoroutine()
        {
            // Raycasts stop at once so the UI underneath can be clicked while the popup fades out.
            _canvasGroup.blocksRaycasts = false;
            _locked = true;

            if (_settings.InstantHide)
            {
                _canvasGroup.DOKill();
                _canvasGroup.alpha = 0f;
            }
            else
            {
                yield return _canvasGroup.DOFade(0f, 0.4f).SetEase(Ease.Linear).WaitForCompletion();
            }
            
            _locked = false;
            gameObject.SetActive(false);
            IsBusy = false;
            // Setting the id to 1 makes IsTutorialPassed true, so this tutorial is not shown
            // again.
            PlayerPrefs.SetInt(_settings.Id, 1);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_locked)
            {
                return;
            }
            
            // The coroutine runs up to its first yield right away, so blocksRaycasts is already
            // false when the click is forwarded and the raycast goes past the popup.
            StartCoroutine(HideCoroutine());

            if (_settings.ClickForwarding)
            {
                ClickForward();
            }
        }

        private void ClickForward()
        {
            var pointerData = CursorUtility.GenerateClickData();
            var results = new List<RaycastResult>();

            // Uses the first GraphicRaycaster found in Start, so only that raycaster's canvas is
            // hit-tested.
            _raycaster.Raycast(pointerData, results);

            if (results.Count > 0)
            {
                var first = results.First();
                // Sends the click to the topmost hit; ExecuteHierarchy walks up its parents to the
                // first click handler.
                ExecuteEvents.ExecuteHierarchy(first.gameObject, pointerData, ExecuteEvents.pointerClickHandler);
            }
        }
    }
}
