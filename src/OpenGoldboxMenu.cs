/*
 * Runs the gold box opening screen, where the player drags the box or presses Enter and the box
 * either snaps back or opens into a row of face-down cards. _canMoveGoldbox locks the whole
 * sequence. An attempt clears it, and only the end of the snap-back tween or of the opening
 * coroutine sets it again. While it is false, dragging, closing and Enter-to-open are ignored. The
 * inventory's gold box count controls which parts are visible, through its change event and
 * through a direct refresh after each opening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace AlvoRo {
	public class OpenGoldboxMenu : CommonMenu
	{
		[SerializeField] private UnityEngine.UI.Button altBackButton;
		[SerializeField] private DragGoldbox dragGoldbox;
		[SerializeField] private Image activeGoldbox;
		[SerializeField] private Image shine;
		[SerializeField] private Image whitefade;
		[SerializeField] private Image activeGoldboxFade;
		[SerializeField] private TextMeshProUGUI openGoldboxTip;
		[SerializeField] private List<ReversedCard> reversedCards;
		[SerializeField] private List<Image> arrows;
		[SerializeField] private GameObjectPool _cardPool;
		[SerializeField] private GameObject _noBoxesObject;
		/// <summary>
		/// Resting place of the box, captured in Start and restored after a snap-back or an
		/// opening.
		/// </summary>
		private Vector3 _defaultGoldboxPosition;
		private bool _canMoveGoldbox = true;

		protected override void OnEnable()
		{
			base.OnEnable();
			dragGoldbox.IsEnabled = true;
			StartCoroutine(ProcessShowArrows());
		}

		private void Start()
		{
			// Reverses the serialized order once, so index 0 is the card that was last in the
			// inspector list.
			reversedCards.Reverse();
			_defaultGoldboxPosition = activeGoldbox.transform.position;
			// The tip's serialized text is used as the localization key, and the translation is
			// formatted with a newline as argument {0}.
			openGoldboxTip.text = string.Format(Singleton<LocalizationManager>.Instance.Get(openGoldboxTip.text), Environment.NewLine);
			dragGoldbox.OnDrag += OnDragGoldbox;
			dragGoldbox.OnDragEnded += OnDragGoldboxEnded;
			altBackButton.onClick.AddListener(OnCloseButtonClick);
			OnGoldBoxesChanged(Singleton<GlobalInventory>.Instance.GoldBoxes);
			Singleton<GlobalInventory>.Instance.OnGoldBoxesChanged += OnGoldBoxesChanged;
		}

		private void OnDisable()
		{
			dragGoldbox.IsEnabled = false;
		}

		private void OnDestroy()
		{
			if (Singleton<GlobalInventory>.Instance != null)
			{
				Singleton<GlobalInventory>.Instance.OnGoldBoxesChanged -= OnGoldBoxesChanged;
			}
		}

		private void Update()
		{
			// With the lock free, Enter opens the box directly. Otherwise it offers the click to
			// each card in order and stops at the first card that accepts it.
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				if (_canMoveGoldbox)
				{
					TryOpenGoldBox(true);
				}
				else
				{
					foreach (ReversedCard reversedCard in reversedCards)
					{
						if (reversedCard.TryClick())
						{
							break;
						}
					}
				}
			}
		}

		private void OnGoldBoxesChanged(int actualCount)
		{
			// A count of zero or less shows the empty notice and hides and disables the box and
			// the arrows.
			_noBoxesObject.SetActive(actualCount <= 0);
			dragGoldbox.IsEnabled = actualCount > 0;
			activeGoldbox.gameObject.SetActive(actualCount > 0);
			foreach (Image arrow in arrows)
			{
				arrow.gameObject.SetActive(actualCount > 0);
			}
		}

		public override void OnCloseButtonClick()
		{
			if (_canMoveGoldbox)
			{
				base.OnCloseButtonClick();
			}
		}

		private void OnDragGoldbox(Vector3 curPositon, Vector3 delta)
		{
			if (_canMoveGoldbox)
			{
				// Follows the pointer in x and y but keeps the box's own z.
				activeGoldbox.transform.position = new Vector3(curPositon.x, curPositon.y, activeGoldbox.transform.position.z);
			}
		}

		private void OnDragGoldboxEnded()
		{
			if (_canMoveGoldbox)
				TryOpenGoldBox(false);
		}

		private void TryOpenGoldBox(bool fromKeyboard)
		{
			// Returns without taking the lock when no boxes remain, so the box stays usable.
			if (Singleton<GlobalInventory>.Instance.GoldBoxes <= 0)
			{
				return;
			}
			_canMoveGoldbox = false;
			// A drag that ends with local y below -10 tweens the box back over 0.15 s and then
			// unlocks. Every other drag end, and every keyboard request, opens the box.
			if (activeGoldbox.transform.localPosition.y < -10f && !fromKeyboard)
			{
				activeGoldbox.transform.DOMove(_defaultGoldboxPosition, 0.15f).OnComplete(delegate
				{
					_canMoveGoldbox = true;
				});
			}
			else
			{
				StartCoroutine(ProcessOpenGoldbox());
			}
		}

		private IEnumerator ProcessShowArrows()
		{
			foreach (Image arrow in arrows)
			{
				arrow.color = new Color(1f, 1f, 1f, 0.5f);
			}
			// The highlight moves from the last arrow toward the first every 0.3 s and wraps, so
			// with three arrows it lights 2, 1, 0, 2 and so on. Unity stops this coroutine when
			// the object is disabled, and OnEnable starts a fresh one.
			int activeArrow = arrows.Count - 1;
			while (true)
			{
				if (activeArrow < 0)
				{
					activeArrow = arrows.Count - 1;
				}
				for (int i = 0; i < arrows.Count; i++)
				{
					arrows[i].color = new Color(1f, 1f, 1f, (i == activeArrow) ? 1f : 0.5f);
				}
				activeArrow--;
				yield return new WaitForSeconds(0.3f);
			}
		}

		private IEnumerator ProcessOpenGoldbox()
		{
			if (Singleton<GlobalInventory>.Instance.GoldBoxes <= 0)
			{
				yield break;
			}
			if (HasCloseButton && !HiddenCloseButton)
			{
				CloseButton.gameObject.SetActive(false);
			}
			CursorController.Instance.Apply(CursorMode.Loading);
			List<Card> tempCards = new List<Card>();
			// The box is spent and counted before any card is dealt.
			Singleton<GlobalInventory>.Instance.GoldBoxes--;
			Singleton<StatManager>.Instance.TotalCasesOpened++;
			dragGoldbox.IsEnabled = false;
			SoundManager.Instance.GoldboxOpen();
			activeGoldbox.transform.localPosition = new Vector3(0f, 21f, 0f);
			activeGoldboxFade.DOFade(1f, 0.25f).SetLoops(2, LoopType.Yoyo);
			shine.gameObject.SetActive(true);
			shine.color = new Color(1f, 1f, 1f, 0f);
			shine.DOFade(1f, 0.9f);
			shine.transform.localRotation = Quaternion.identity;
			// The rotation loops forever, so the tweener is kept and killed at the end of the
			// sequence.
			Tweener rotateTweener = shine.transform.DOLocalRotate(new Vector3(0f, 0f, 180f), 3.8f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
			yield return new WaitForSeconds(0.3f);
			whitefade.gameObject.SetActive(true);
			// A yoyo fade with two loops goes to full white and back at 0.25 s each way. The 0.25
			// s wait lands on the peak, which hides the swap of the box for the cards.
			whitefade.DOFade(1f, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate
			{
				whitefade.gameObject.SetActive(false);
			});
			yield return new WaitForSeconds(0.25f);
			openGoldboxTip.gameObject.SetActive(false);
			activeGoldbox.gameObject.SetActive(false);
			foreach (Image arrow in arrows)
			{
				arrow.gameObject.SetActive(false);
			}
			// Index 0 is dealt last and always gets a rare card; every other card asks for a common one.
			for (int i = reversedCards.Count - 1; i >= 0; i--)
			{
				Card card = GetRandomCard(i == 0 ? CardRarity.Rare : CardRarity.Common);
				// Cards start collapsed to zero width.
				card.transform.localScale = new Vector3(0f, 1f, 1f);
				reversedCards[i].FakeOpen = false;
				reversedCards[i].Card = card;
				reversedCards[i].Rarity = card.CardRarity;
				reversedCards[i].gameObject.SetActive(true);
				tempCards.Add(card);
			}
			// Holds the rest of the sequence until none of the dealt card objects is still active.
			yield return new WaitWhile(() => tempCards.Any(x => x.gameObject.activeSelf));
			whitefade.gameObject.SetActive(true);
			whitefade.DOFade(1f, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate
			{
				whitefade.gameObject.SetActive(false);
			});
			yield return new WaitForSeconds(0.25f);
			dragGoldbox.IsEnabled = true;
			activeGoldbox.gameObject.SetActive(true);
			openGoldboxTip.gameObject.SetActive(true);
			foreach (Image arrow in arrows)
			{
				arrow.gameObject.SetActive(true);
			}
			foreach (Card item in tempCards)
			{
				// Cards go back to the pool only once they are inactive and the second flash has
				// peaked.
				_cardPool.Return(item.gameObject);
			}
			rotateTweener.Kill();
			shine.gameObject.SetActive(false);
			activeGoldbox.transform.position = _defaultGoldboxPosition;
			// Refreshes visibility from the new count, which hides the box again if the last one
			// was just opened.
			OnGoldBoxesChanged(Singleton<GlobalInventory>.Instance.GoldBoxes);
			CursorController.Instance.Remove(CursorMode.Loading);
			if (HasCloseButton && !HiddenCloseButton)
			{
				CloseButton.gameObject.SetActive(true);
			}
			// Unlocks only after every control has been restored.
			_canMoveGoldbox = true;
		}

		private Card GetRandomCard(CardRarity requriedRarity)
		{
			CardInfo randomCard = SingletonSettings<Cards>.Instance.GetRandomCard(requriedRarity);
			Card card = _cardPool.Get().GetComponent<Card>();
			// The rarity comes from the request, not from the returned CardInfo, and is set before
			// the model is applied.
			card.CardRarity = requriedRarity;
			card.SetModel(randomCard, false);
			return card;
		}
	}
}
