/*
 * Button that reacts only to the left mouse button, plays a click sound, raises Pressed and
 * Released events, and animates a shrink on press and a bounce on release. Pointer down, or
 * re-entering while still held, presses, and pointer up or leaving releases, with _isPressed
 * keeping the two in step.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace AlvoRo {
	public class EnhancedButton : Button {
		private RectTransform _transform;
		private Vector3 _originalScale;
		private Tween _tween;
		private bool _isPressed;
		/// <summary>
		/// Both events start with an empty handler, so they can be raised without a null check.
		/// </summary>
		public event Action Pressed = () => {};
		public event Action Released = () => {};
		[SerializeField] private bool _useSound = true;
		[SerializeField] private bool _useAnimation = true;

		protected override void Awake() {
			base.Awake();
			_transform = GetComponent<RectTransform>();
			// A centered pivot makes the scale tweens shrink and grow around the middle.
			_transform.SetPivot(Vector2.one / 2);
			_originalScale = _transform.localScale;
		}

		public override void OnPointerDown(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			base.OnPointerDown(eventData);
			VisualPress();
		}

		public override void OnPointerUp(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			base.OnPointerUp(eventData);
			VisualRelease();
		}
		public override void OnPointerClick(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			if (_useSound && interactable)
				SoundManager.Instance.ButtonClick();
			base.OnPointerClick(eventData);
		}

		public override void OnPointerEnter(PointerEventData eventData) {
			base.OnPointerEnter(eventData);
			if (eventData.pointerPress == gameObject)
				VisualPress();
		}

		public override void OnPointerExit(PointerEventData eventData) {
			base.OnPointerExit(eventData);
			if (eventData.pointerPress == gameObject)
				VisualRelease();
		}

		private void VisualPress() {
			// The _isPressed guard stops a second press animation from starting while one is
			// already held.
			if (!interactable || !_useAnimation || _isPressed)
				return;
			_isPressed = true;
			Pressed();
			_tween.SafeKill();
			_tween = _transform.DOScale(_originalScale * 0.9f, 0.125f);
		}

		private void VisualRelease() {
			if (!interactable || !_useAnimation || !_isPressed)
				return;
			_isPressed = false;
			Released();
			_tween.SafeKill();
			// Release overshoots to 1.05 times the original scale in 0.09 seconds, then settles
			// back in 0.05 seconds.
			_tween = DOTween.Sequence()
				.SetTarget(_transform)
				.Append(_transform.DOScale(_originalScale * 1.05f, 0.09f))
				.Append(_transform.DOScale(_originalScale, 0.05f));
		}
	}
}
