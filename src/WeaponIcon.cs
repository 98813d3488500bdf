/*
 * Plays an ammo pickup animation: fades the panel in with the weapon and ammo sprites, flies
 * copies of a source ammo icon into it, counts the shown ammo up to the new total, pulses, and can
 * fade out. Card runs AnimateAmmo as a coroutine and waits for it, so the method yields until its
 * steps are done.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace AlvoRo {
	public class WeaponIcon : MonoBehaviour {
		[SerializeField] private CanvasGroup _canvasGroup;
		[SerializeField] private Image _weaponIcon;
		[SerializeField] private Image _ammoTypeIcon;
		[SerializeField] private TextMeshProUGUI _ammoText;
		[SerializeField] private SpriteHolder _weaponSpriteHolder;
		[SerializeField] private SpriteHolder _ammoTypeSpriteHolder;
		/// <summary>
		/// The count shown when the animation starts and the count the text runs up to at the end.
		/// </summary>
		private int _nextAmmo = 0;
		private int _currentAmmo = 0;

		private void Awake() {
			_ammoTypeIcon.GetComponent<RectTransform>().SetPivot(Vector2.one / 2);
			_canvasGroup.alpha = 0;
		}

		public IEnumerator AnimateAmmo(WeaponSettings weapon, Transform ammoTransform, int count, bool hideOnComplete = false) {
			// Completes any pending shrink tweens from an earlier run, so their copies are
			// destroyed before new ones are made.
			DOTween.Kill("scaler",true);

			var ammoSprite = _ammoTypeSpriteHolder.GetSprite("icon_ammo_" + weapon.AmmoType.ToString().ToLower());
			_ammoTypeIcon.sprite = ammoSprite;
			_weaponIcon.sprite = _weaponSpriteHolder.GetSprite(weapon.Type.ToString().ToLower());
			if (weapon.EndlessAmmo) {
				_nextAmmo = _currentAmmo = 999;
			}
			else {
				_currentAmmo = GlobalInventory.Instance.GetAmmo(weapon.AmmoType);
				// For example, 10 held and a count of 5 give a target of 15, and a negative count
				// never takes the target below 0.
				_nextAmmo = Mathf.Max(_currentAmmo + count, 0);
			}
			SetAmmoText(_currentAmmo);

			yield return _canvasGroup.DOFade(1, 0.3f).SetEase(Ease.Linear).WaitForCompletion();

			var particles = Items.Instance.GetItemByAmmoType(weapon.AmmoType).GetParticles();
			var ammoList = new List<Transform>();
			for (var i = 0; i < particles; i++) {
				var newAmmo = Instantiate(ammoTransform.gameObject).GetComponent<RectTransform>();
				newAmmo.SetPivot(Vector2.one/2);
				// The copy is first placed under the source with its local layout, then moved
				// under the ammo icon keeping its world position, so it starts where the source
				// sits.
				newAmmo.SetParent(ammoTransform, false);
				newAmmo.SetParent(_ammoTypeIcon.transform, true);
				newAmmo.localScale = Vector3.one;
				var image = newAmmo.GetComponentInChildren<Image>();
				image.sprite = ammoSprite;
				image.SetNativeSize();
				
				ammoList.Add(newAmmo);
			}

			// Each copy starts 0.075 seconds after the one before it, so the fourth waits 0.225
			// seconds.
			var coroutineList = ammoList.Select((x,i) => StartCoroutine(AnimateSingleAmmo(x, (i)*0.075f))).ToList();
			foreach (var c in coroutineList) yield return c;

			// The text runs from the current to the target count over 0.3 seconds, while the panel
			// scales to 1.15 times and back.
			DOTween.To(() => _currentAmmo, SetAmmoText, _nextAmmo, 0.3f).SetEase(Ease.Linear);
			transform.DOScale(1.15f, 0.2f).SetLoops(2, LoopType.Yoyo);
			if (hideOnComplete) {
				yield return _canvasGroup.DOFade(0, 0.3f).SetDelay(0.5f).SetEase(Ease.Linear).WaitForCompletion();
			}
		}

		private IEnumerator AnimateSingleAmmo(Transform ammoTransform, float delay) {
			yield return ammoTransform.DOFly(_ammoTypeIcon.transform.position, 1.25f, true)
				.SetDelay(delay)
				.WaitForCompletion();
			// After arriving, each copy shrinks and is destroyed; the "scaler" id lets the next
			// run finish it early.
			ammoTransform
				.DOScale(Vector3.zero, 0.2f)
				.OnComplete(() => {
					if (ammoTransform != null)
						Destroy(ammoTransform.gameObject);
				})
				.SetId("scaler");
		}

		private void SetAmmoText(int newValue) {
			_ammoText.text = newValue.ToString();
		}
	}
}
