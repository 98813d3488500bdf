/*
 * Shows one reward card, fills it for its content type, and applies the reward unless the open is
 * only a preview. SetModel stores the CardInfo, and optionally its rarity, which UpdateCover
 * reads. Open then looks the content up by the model's type and Id, calls the matching Init
 * overload to fill the image, caption, description, stat bars and ability shields, and, when
 * fakeOpen is false, commits the unlock, level-up, inventory or credits change. Clicks go through
 * two listeners: the first plays a sound and may run ammo or credits feedback before arming the
 * second, and the second slides the card out and deactivates it. OnDisable resets the visuals so
 * the same object can be filled again, and TryClick lets outside code advance the card.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace AlvoRo {
	public class Card : MonoBehaviour {
		[SerializeField] private Image cover;
		[SerializeField] private Image mainImage;
		[SerializeField] private TextMeshProUGUI caption;
		[SerializeField] private TextMeshProUGUI desc;
		[SerializeField] private Image[] shields;
		[SerializeField] private NymericBar[] bars;
		[SerializeField] private Button button;
		[SerializeField] private SpriteHolder monsterSpriteHolder;
		[SerializeField] private SpriteHolder locationSpriteHolder;
		[SerializeField] private CanvasGroup _canvasGroup;
		/// <summary>
		/// Set only by the item Init and cleared in OnDisable; a non-null ammo item sends the first
		/// click down the ammo animation path.
		/// </summary>
		private IngameItem _item;
		private CardInfo _model;
		/// <summary>
		/// True while OnAmmoClicked runs, so TryClick reports the click as handled even though the
		/// button is disabled.
		/// </summary>
		private bool _ammoAnimation;
		/// <summary>
		/// A preview roll kept for the next real open, so the mercenary shown by a fake open is the
		/// one that is actually unlocked or levelled.
		/// </summary>
		private Mercenary _tempMercenary; 

		/// <summary>
		/// Only Common selects the common cover in UpdateCover; any other value selects the rare
		/// one, so set it before Open.
		/// </summary>
		public CardRarity CardRarity { get; set; }
		private CardType CardType { get; set; }

		/// <summary>
		/// With showUpgrade the card shows green health and melee bars using the upgrade
		/// differences; without it the card shows a description instead.
		/// </summary>
		private void Init(Mercenary merc, bool showUpgrade) {
			CardType = CardType.Mercenary;

			mainImage.sprite = Sprites.GetSprite(merc.SmallIconId);
			mainImage.SetNativeSize();

			caption.text = LocalizationManager.Instance.Get("class." + merc.Id);
			if (showUpgrade) {
				bars[0].gameObject.SetActive(true);
				bars[0].Init("icon_health", "+" + merc.HealthUpgradeDiff, new Color(0.72f, 0.97f, 0.09f, 1f));
				bars[1].gameObject.SetActive(true);
				bars[1].Init("icon_ammo_melee", "+" + merc.AxeUpgradeDiff, new Color(0.72f, 0.97f, 0.09f, 1f));
			}
			else {
				desc.gameObject.SetActive(true);
				desc.text = LocalizationManager.Instance.Get("ui.card.mercenarie");
			}

			UpdateCover("card_gold", "card_mercenarie");
		}

		private void Init(Location location) {
			// For example, an Id of 3 gives the sprite key "sector3_mini".
			var textureId = "sector" + location.Id + "_mini";
			CardType = CardType.Location;

			mainImage.sprite = locationSpriteHolder.GetSprite(textureId);
			mainImage.SetNativeSize();
			// OnDisable leaves the main image at double scale, and only location cards bring it
			// back to normal size here.
			mainImage.transform.localScale = new Vector3(1f, 1f, 1f);
			desc.gameObject.SetActive(true);
			caption.text = LocalizationManager.Instance.Get("mission." + location.Id + ".name");
			desc.text = LocalizationManager.Instance.Get("ui.card.locationdesc");

			UpdateCover("card_gold", "card_gold");
		}

		private void Init(IngameItem item) {
			_item = item;

			caption.text = LocalizationManager.Instance.Get("item." + item.Type.ToString().ToLower());
			mainImage.sprite = Sprites.GetSprite("item_" + item.Type.ToString().ToLower());
			mainImage.SetNativeSize();
			CardType = CardType.Item;

			// Medkits get a description and ammo gets a bar with its amount; other item kinds get
			// neither.
			if (item.Kind == ItemKind.Medkit) {
				desc.gameObject.SetActive(true);
				desc.text = LocalizationManager.Instance.Get("ui.card." + item.Type.ToString().ToLower() + "desc");
			}
			else
			if (item.Kind == ItemKind.Ammo) {
				bars[0].gameObject.SetActive(true);
				bars[0].Init("icon_ammo_" + item.GetAmmoType().ToString().ToLower(), item.Value.ToString(), new Color(1f, 1f, 1f, 1f));
			}

			UpdateCover("card_gold", "card_item");
		}

		/// <summary>
		/// Kept so the first click can drive the credits display by this amount.
		/// </summary>
		private int _creditsValue = 0;

		private void Init(int value) {
			mainImage.sprite = Sprites.GetSprite("credits3");
			mainImage.SetNativeSize();
			CardType = CardType.Credits;

			caption.text = LocalizationManager.Instance.Get("ui.card.credits");
			bars[0].gameObject.SetActive(true);
			bars[0].Init("icon_credits", value, new Color(1f, 1f, 1f, 1f));

			UpdateCover("card_gold", "card_credits");
			_creditsValue = value;
		}

		private void Init(WeaponSettings weapon, Mercenary currentMercenary = null) {
			mainImage.sprite = Sprites.GetSprite(weapon.Type.ToString().ToLower());
			mainImage.SetNativeSize();
			caption.text = LocalizationManager.Instance.Get("item."+weapon.Type.ToString().ToLower());
			_weaponType = weapon.Type;
			CardType = CardType.Weapon;
			var ammoCount = weapon.AmmoCapacity.ToString();
			bars[0].gameObject.SetActive(true);
			bars[0].Init("icon_ammo_" + weapon.AmmoType.ToString().ToLower(), weapon.EndlessAmmo ? "999" : ammoCount, new Color(1f, 1f, 1f, 1f));
			bars[1].gameObject.SetActive(true);
			// Damage shows in green with the mercenary's bonus added only when a mercenary is
			// passed and favors this weapon; otherwise base damage shows in white.
			if (currentMercenary != null && currentMercenary.IsFavoriteWeapon(weapon.Type))
				bars[1].Init("icon_damage", weapon.Damage + currentMercenary.BonusDamage, new Color(0.72f, 0.97f, 0.09f, 1f));
			else
				bars[1].Init("icon_damage", weapon.Damage, new Color(1f, 1f, 1f, 1f));

			UpdateCover("card_gold", "card_weapon");
		}

		private void Init(Monster monster) {
			mainImage.sprite = monsterSpriteHolder.GetSprite("unit_" + monster.Type.ToString().ToLower());
			mainImage.SetNativeSize();
			CardType = CardType.Monster;
			_monsterType = monster.Type;
			caption.text = LocalizationManager.Instance.Get("monster." + monster.Type.ToString().ToLower());
			var curShield = 0;
			// Each ability, in order, lights the next shield slot with its icon.
			var abilities = monster.Abilities.Select(AbilityFactory.Create);
			foreach (var a in abilities) {
				shields[curShield].gameObject.SetActive(true);
				shields[curShield++].sprite = Sprites.GetSprite(a.Icon);
			}
			var currentRaidId = PlayerProgressManager.Instance.CurrentRaidId;
			bars[0].gameObject.SetActive(true);
			// Health and damage are shown after the difficulty adjustment for the current raid,
			// not as the raw monster values.
			bars[0].Init("icon_health", DifficultyManager.Instance.ModifiedHealth(monster.Health, currentRaidId), new Color(1f, 1f, 1f, 1f));
			bars[1].gameObject.SetActive(true);
			bars[1].Init("icon_damage", DifficultyManager.Instance.ModifiedDamage(monster.Damage, currentRaidId), new Color(1f, 1f, 1f, 1f));

			UpdateCover("card_gold", "card_monster");
		}

		/// <summary>
		/// Both types are stored by their Init overloads so SoundFeedback can choose a family or
		/// weapon specific sound.
		/// </summary>
		private MonsterType _monsterType;
		private WeaponType _weaponType;

		/// <summary>
		/// RandomMercenary needs no case because its Init sets CardType to Mercenary.
		/// </summary>
		private void SoundFeedback() {
			switch (CardType) {
				case CardType.Mercenary:
					SoundManager.Instance.ActivePerk();
					break;
				case CardType.Credits:
					SoundManager.Instance.MoneyGain();
					break;
				case CardType.Item:
					SoundManager.Instance.ReloadWeapon();
					break;
				case CardType.Location:
					SoundManager.Instance.QuestComplete();
					break;
				case CardType.Monster:
					SoundManager.Instance.MonsterDead(Monster.GetFamily(_monsterType));
					break;
				case CardType.Weapon:
					SoundManager.Instance.WeaponAttack(_weaponType);
					break;
			}
		}

		private void UpdateCover(string rareCover, string commonCover) {
			cover.sprite = Sprites.GetSprite(CardRarity == CardRarity.Common ? commonCover : rareCover);
		}

		/// <summary>
		/// Enabling re-arms the button so a recycled card responds to a fresh first click.
		/// </summary>
		private void OnEnable() {
			if (button != null) {
				button.enabled = true;
				// Handlers left from a disable before the clicks ran are dropped, so a reused card
				// hooks the first-click handler once.
				button.onClick.RemoveListener(OnButtonClickedFirst);
				button.onClick.RemoveListener(OnButtonClickedSecond);
				button.onClick.AddListener(OnButtonClickedFirst);
			}
		}

		/// <summary>
		/// Clears per-content state and hides optional parts so the next Init starts from an empty
		/// card.
		/// </summary>
		private void OnDisable() {
			_item = null;
			if (desc != null)
				desc.gameObject.SetActive(false);
			mainImage.transform.localScale = new Vector3(2f, 2f, 1f);
			transform.localPosition = new Vector3(0f, 0f, 0f);
			foreach (var s in shields)
				s.gameObject.SetActive(false);
			foreach (var b in bars)
				b.gameObject.SetActive(false);
		}

		/// <summary>
		/// The button is disabled and the listener removed first, so repeated clicks during the
		/// feedback do nothing.
		/// </summary>
		private void OnButtonClickedFirst() {
			button.enabled = false;
			button.onClick.RemoveListener(OnButtonClickedFirst);
			   
			SoundFeedback();
			if (_item != null && _item.Kind == ItemKind.Ammo) {
				StartCoroutine(OnAmmoClicked());
			}
			else if (CardType == CardType.Credits) {
				// Five credit icons fly from the bar's icon, and the second click is armed right
				// away.
				FlyingObjsManager.Instance.SpawnCredits(bars[0].IconTransform.position, 5);
				// When the open was not a preview, Open has already stored the real total through
				// SetValueSilent.
				Credits.Instance.AddValueFake(_creditsValue);
				button.enabled = true;
				button.onClick.AddListener(OnButtonClickedSecond);
			}
			else {
				OnButtonClickedSecond();
			}
		}

		private void OnButtonClickedSecond() {
			button.enabled = false;
			button.onClick.RemoveListener(OnButtonClickedSecond);
			StartCoroutine(HideAnimation());
		}

		/// <summary>
		/// Fades and slides the card 150 units left over 0.25 seconds, deactivates it, then
		/// restores full alpha so it is visible when enabled again.
		/// </summary>
		private IEnumerator HideAnimation() {
			_canvasGroup.DOFade(0f, 0.25f).SetEase(Ease.Linear);
			yield return transform.DOLocalMoveX(-150f, 0.25f).WaitForCompletion();
			gameObject.SetActive(false);
			_canvasGroup.alpha = 1f;
		}

		/// <summary>
		/// Waits for the scene's WeaponIcon to play the ammo transfer for the matching weapon, then
		/// arms the second click.
		/// </summary>
		private IEnumerator OnAmmoClicked() {
			_ammoAnimation = true;
			var weaponIcon = FindObjectOfType<WeaponIcon>();
			var weapon = GlobalInventory.Instance.GetWeaponForAmmo(_item.GetAmmoType());
			yield return StartCoroutine(weaponIcon.AnimateAmmo(weapon, bars[0].IconTransform, _item.Value, true));
			button.enabled = true;
			button.onClick.AddListener(OnButtonClickedSecond);
			_ammoAnimation = false;
		}

		public void SetModel(CardInfo cardInfo, bool setRarity = false) {
			_model = cardInfo;
			if (setRarity)
				CardRarity = cardInfo.Rarity;
		}

		/// <summary>
		/// fakeOpen fills the card without changing any saved state.
		/// </summary>
		public void Open(bool fakeOpen) {
			switch (_model.Type) {
				case CardType.Mercenary:
					var merc = Mercenaries.Instance[_model.Id];
					if (Mercenaries.Instance.IsMercenarieLocked(merc.Type)) {
						Init(merc, false);
						if (!fakeOpen) {
							Mercenaries.Instance.Unlock(merc.Type);
						}
					}
					else {
						Init(merc, true);
						if (!fakeOpen) {
							Mercenaries.Instance.LevelUpMerc(merc.Type);
						}
					}
					break;

				case CardType.RandomMercenary:
					// A preview always re-rolls, and a real open rolls only when no preview result
					// is cached.
					if (fakeOpen || _tempMercenary == null)
						_tempMercenary = Mercenaries.Instance.GetRandomMercenaryToUnlock();
					var randomMerc = _tempMercenary;
					// With no mercenary left to unlock, the model is replaced by a credits card,
					// and the Credits case parses the new model's Id as the amount.
					if (randomMerc == null) {
						_model = Cards.Instance.GetCardInfo("3000", CardType.Credits);
						goto case CardType.Credits;
					}
					if (Mercenaries.Instance.IsMercenarieLocked(randomMerc.Type)) {
						Init(randomMerc, false);
						if (!fakeOpen) {
							Mercenaries.Instance.Unlock(randomMerc.Type);
						}
					}
					else {
						Init(randomMerc, true);
						if (!fakeOpen) {
							Mercenaries.Instance.LevelUpMerc(randomMerc.Type);
						}
					}
					// Only a real open consumes the cached roll.
					if (!fakeOpen) {
						_tempMercenary = null;
					}
					break;
					
				case CardType.Location:
					var locationId = Convert.ToInt32(_model.Id);
					var location = Locations.Instance[locationId];
					Init(location);
					if (!fakeOpen) {
						Locations.Instance.Unlock(location.Id);
					}
					break;

				case CardType.Monster:
					var monster = Monsters.Instance[_model.Id];
					Init(monster);
					if (!fakeOpen) {
						Monsters.Instance.Unlock(monster.Type);
					}
					break;

				case CardType.Item:
					var item = Items.Instance[_model.Id];
					Init(item);
					// Only ammo items add anything to the inventory here.
					if (item.Kind == ItemKind.Ammo && !fakeOpen) {
						GlobalInventory.Instance.AddAmmo(item.GetAmmoType(), item.Value);
					}
					break;

				case CardType.Weapon:
					var weapon = Weapons.Instance[_model.Id];
					Init(weapon);
					if (!fakeOpen) {
						GlobalInventory.Instance.AddWeapon(weapon.Type);
						// A weapon with limited ammo also grants one full magazine of its ammo
						// type.
						if (!weapon.EndlessAmmo)
							GlobalInventory.Instance.AddAmmo(weapon.AmmoType, weapon.AmmoCapacity);
					}
					break;

				case CardType.Credits:
					var creditsValue = Convert.ToInt32(_model.Id);
					Init(creditsValue);
					if (!fakeOpen) {
						Credits.Instance.SetValueSilent(Credits.Instance.Value + creditsValue);
					}
					break;
			}
		}

		/// <summary>
		/// Returns true when the click is handled or swallowed during the ammo animation, and false
		/// when the card is inactive or its button is disabled, as during the hide animation.
		/// </summary>
		public bool TryClick() {
			if (_ammoAnimation)
				return true;

			if (gameObject.activeSelf && button.enabled) {
				button.onClick.Invoke();
				return true;
			}

			return false;
		}
	}
}
