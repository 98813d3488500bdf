/*
 * Plays the ending sequence: Show fades in from black and types the text out, then after two
 * seconds slides _iPain sideways and reveals a close button. Clicks on the screen skip the typing
 * or jump straight to that last step. The close button fades back to black and calls the
 * completion callback once. Each tween uses SetUpdate(true), so the sequence runs regardless of
 * the time scale.
 */
using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlvoRo
{
	public class EndingScreen : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField] private TextMeshProUGUI _textField;
		[SerializeField] private Image _fade;
		[SerializeField] private Animator _animator;
		[SerializeField] private GameObject _closeButton;
		[SerializeField] private RectTransform _iPain;

		private bool _iPainShown;
		private Tween _textTween;
		private Action _onComplete;

		private void OnDisable()
		{
			// Stops the fade tween so it does not keep running while the screen is inactive.
			DOTween.Kill(_fade, false);
		}

		public void Show(string text, bool spaceshipFlewAway, Action onComplete)
		{
			_onComplete = onComplete;
			
			// Hidden before the text is assigned, so no character is visible before typing starts.
			_textField.maxVisibleCharacters = 0;
			_textField.text = text;
			_fade.color = Color.black;
			
			gameObject.SetActive(true);
			_animator.SetBool("GoodEnding", spaceshipFlewAway);
			
			StartCoroutine(Animation(text));
		}

		private IEnumerator Animation(string text)
		{
			yield return _fade.DOFade(0, 0.6f).SetEase(Ease.Linear).SetUpdate(true).Play().WaitForCompletion();
			// Speed-based, so 35 is characters per second: 70 characters take two seconds.
			_textTween = _textField.DOMaxVisibleCharacters(text.Length, 35).SetSpeedBased().SetEase(Ease.Linear).SetUpdate(true).Play();
			yield return _textTween.WaitForCompletion();
			// Removes the character limit entirely once typing is done.
			_textField.maxVisibleCharacters = Int32.MaxValue;
			yield return new WaitForSecondsRealtime(2);

			ShowLastStep();
		}

		private void OnCloseButtonClick()
		{
			// Listeners are dropped first so further clicks cannot start a second closing
			// coroutine.
			_closeButton.GetComponent<Button>().onClick.RemoveAllListeners();
			StartCoroutine(ClosingCoroutine());
		}

		private IEnumerator ClosingCoroutine()
		{
			yield return _fade.DOFade(1, 1.7f).SetEase(Ease.Linear).SetUpdate(true).Play().WaitForCompletion();
			yield return new WaitForSecondsRealtime(1);
			
			if (_onComplete != null)
			{
				_onComplete();
				// Cleared after the call so the callback runs at most once.
				_onComplete = null;
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// The first click finishes typing. Later clicks go to ShowLastStep.
			if (_textTween != null)
			{
				// Completing the tween shows all characters and lets the coroutine move on to its
				// two-second pause.
				_textTween.SafeComplete(true);
				_textTween = null;
			}
			else
			{
				ShowLastStep();
			}
		}

		private void ShowLastStep()
		{
			// The flag and the active check make repeated calls harmless, since both the coroutine
			// and clicks reach this method.
			if (!_iPainShown)
			{
				_iPainShown = true;
				_iPain.DOLocalMoveX(300, 2).SetRelative().SetUpdate(true);
			}

			if (!_closeButton.activeSelf)
			{
				_closeButton.SetActive(true);
				_closeButton.GetComponent<Button>().onClick.AddListener(OnCloseButtonClick);
			}
		}
	}
}
