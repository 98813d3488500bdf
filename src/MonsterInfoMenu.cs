/*
 * Fills a monster's info panel once, in Start, from the Monster and LevelNumber, which must be
 * assigned before Start runs. The icon and localized name are looked up by the lower-cased monster
 * type, health and damage are scaled by the difficulty settings for the level, and each ability
 * gets a description and icon slot.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace AlvoRo {
	public class MonsterInfoMenu : CommonMenu
	{
		[SerializeField]
		private TextMeshProUGUI monsterName;
		[SerializeField]
		private TextMeshProUGUI monsterHealth;
		[SerializeField]
		private TextMeshProUGUI monsterDamage;
		[SerializeField]
		private Image monsterIcon;
		[SerializeField]
		private SpriteHolder monsterSpHolder;
		[SerializeField]
		private TextMeshProUGUI[] abilityDescs;
		[SerializeField]
		private Image[] abilityIcons;
		[SerializeField]
		private GameObject monsterNoAbilities;
		[SerializeField]
		private GameObject abilitiesGroup;


		public Monster Monster
		{
			get;
			set;
		}

		public int LevelNumber
		{
			get;
			set;
		}

		private void Start()
		{
			monsterIcon.sprite = monsterSpHolder.GetSprite("unit_" + Monster.Type.ToString().ToLower());
			monsterIcon.SetNativeSize();
			monsterName.text = Singleton<LocalizationManager>.Instance.Get("monster." + Monster.Type.ToString().ToLower());
			monsterHealth.text = SingletonSettings<DifficultyManager>.Instance.ModifiedHealth(Monster.Health, LevelNumber).ToString();
			monsterDamage.text = SingletonSettings<DifficultyManager>.Instance.ModifiedDamage(Monster.Damage, LevelNumber).ToString();
			// All slots are hidden first, so slots beyond the monster's ability count stay hidden.
			foreach (Image image in abilityIcons)
			{
				image.gameObject.SetActive(false);
			}
			int slot = 0;
			foreach (TextMeshProUGUI abilityDesc in abilityDescs)
			{
				abilityDesc.gameObject.SetActive(false);
			}
			// Abilities fill slots in order from 0, so both slot arrays need at least as many
			// entries as the monster has abilities.
			foreach (AbstractAbility item in Monster.Abilities.Select(AbilityFactory.Create))
			{
				abilityDescs[slot].text = Singleton<LocalizationManager>.Instance.Get(item.DescriptionId);
				abilityIcons[slot].sprite = Sprites.GetSprite(item.Icon);
				abilityIcons[slot].gameObject.SetActive(true);
				abilityDescs[slot].gameObject.SetActive(true);
				slot++;
			}
			// An empty ability list swaps the abilities group for the no-abilities message.
			if (Monster.Abilities.Count == 0)
			{
				monsterNoAbilities.SetActive(true);
				abilitiesGroup.SetActive(false);
			}
			else
			{
				monsterNoAbilities.SetActive(false);
				abilitiesGroup.SetActive(true);
			}
		}
	}
}
