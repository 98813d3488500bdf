/*
 * Flies an item or ammo icon to the target set by the manager. The icon's sprite is looked up by a
 * key built from the item's type, or from its ammo type when it is ammo. On arrival it plays
 * either the medkit heal label and sound or the reload sound, then shrinks to half size before the
 * base class hides it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Linq;

namespace AlvoRo
{
	 public class FxFlyingItem : CommonFxFlying
	{
		[SerializeField]
		private Image icon;
		[SerializeField]
		private SpriteHolder itemSpHolder;
		[SerializeField]
		private SpriteHolder _ammoTypeSpriteHolder;
		
		private ItemKind _itemKind;

		public void Init(Vector3 from, Vector3 to, IngameItem item, float delay)
		{
			// Ammo items use the ammo sprite holder, keyed by the lowercased ammo type name. Other
			// kinds use the item holder, keyed by the lowercased item type name.
			if (item.Kind == ItemKind.Ammo)
			{
				InitAmmo(from, to, item.GetAmmoType(), delay);
			}
			else
			{
				_itemKind = item.Kind;
				icon.sprite = itemSpHolder.GetSprite("item_" + item.Type.ToString().ToLower());
				icon.SetNativeSize();

				Init(from, to, delay);
			}
		}

		private void InitAmmo(Vector3 from, Vector3 to, AmmoType ammoType, float delay)
		{
			_itemKind = ItemKind.Ammo;
			icon.sprite = _ammoTypeSpriteHolder.GetSprite("icon_ammo_" + ammoType.ToString().ToLower());
			icon.SetNativeSize();

			Init(from, to, delay);
		}

		protected override IEnumerator ProcessFlying()
		{
			yield return ProcessFlying(UnityEngine.Random.Range(0.5f, 0.75f));
			
			// Every kind except Medkit plays the reload sound, including ammo and any other item
			// kind.
			if (_itemKind == ItemKind.Medkit)
			{
				FxLabelManager.Instance.ShowHeal();
				SoundManager.Instance.UseMedkit();
			}
			else
			{
				SoundManager.Instance.ReloadWeapon();
			}

			// The half-size shrink is undone on reuse, because the base class Init resets the
			// scale to 1.
			yield return transform.DOScale(Vector3.one / 2f, 0.1f).WaitForCompletion();			
		}
	}
}
