/*
 * Binds the settings screen to SettingsManager and to the localization and menu singletons. Start
 * builds a language cycle and attaches the listeners. It then subscribes to the settings events
 * and calls their handlers once, so the controls show the stored values. The sliders use integer
 * steps that are converted to and from the stored values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace AlvoRo {
	public class SettingsMenu : CommonMenu
	{
		[SerializeField] private Button altBackButton;
		[SerializeField] private Button buttonLang;
		[SerializeField] private Button buttonCredits;
		[SerializeField] private Button buttonStats;
		[SerializeField] private Image langIcon;
		[SerializeField] private SpriteHolder langIconSpHolder;
		[SerializeField] private Slider musicVolumeSlider;
		[SerializeField] private TextMeshProUGUI musicVolumePercentText;
		[SerializeField] private Slider soundVolumeSlider;
		[SerializeField] private TextMeshProUGUI soundVolumePercentText;
		[SerializeField] private Button _applyButton;
		[SerializeField] private Toggle _speedrunToggle;
		[SerializeField] private Slider _animationSpeedSlider;
		[SerializeField] private Graphic[] _speedrunObjects;
		[SerializeField] private CanvasGroup _speedrunCanvas;
		[SerializeField] private CanvasGroup _speedupCanvas;
		private const float MaxVolumeSliderValue = 20f;
		private const float StepVolumeSliderValue = 5f;
		private Dictionary<Lang, Lang> _languages;

		private void Start()
		{
			List<Lang> langs = Enum.GetValues(typeof(Lang)).Cast<Lang>().ToList();
			_languages = new Dictionary<Lang, Lang>();
			// Each enum value points to the next, and the last wraps to the first. With values A,
			// B and C the cycle runs A to B, B to C, and C to A.
			for (int i = 0; i < langs.Count; i++)
			{
				_languages[langs[i]] = langs[(i + 1) % langs.Count];
			}
			musicVolumeSlider.maxValue = MaxVolumeSliderValue;
			musicVolumeSlider.onValueChanged.AddListener(OnMusicSliderChanged);
			// The listener is attached before the value is set, so the assignment can also fill
			// the percent text. A volume of 0.33 gives 6.6, which rounds to step 7.
			musicVolumeSlider.value = Mathf.RoundToInt(SettingsManager.MusicVolume * MaxVolumeSliderValue);
			soundVolumeSlider.maxValue = MaxVolumeSliderValue;
			soundVolumeSlider.onValueChanged.AddListener(OnSoundSliderChanged);
			soundVolumeSlider.value = Mathf.RoundToInt(SettingsManager.SoundVolume * MaxVolumeSliderValue);
			buttonLang.onClick.AddListener(OnLangButtonClicked);
			buttonCredits.onClick.AddListener(OnCreditsButtonClicked);
			buttonStats.onClick.AddListener(OnStatsButtonClicked);
			altBackButton.onClick.AddListener(OnCloseButtonClick);
			_applyButton.onClick.AddListener(OnCloseButtonClick);
			Singleton<LocalizationManager>.Instance.OnLangChanged += OnLangChanged;
			OnLangChanged();
			SettingsManager.GameSpeedChanged += OnGameSpeedChanged;
			_animationSpeedSlider.onValueChanged.AddListener(OnSpeedSliderChanged);
			SettingsManager.SpeedrunEnabledChanged += OnSpeedrunChanged;
			_speedrunToggle.onValueChanged.AddListener(OnSpeedrunToggleChanged);
			OnSpeedrunChanged(SettingsManager.SpeedrunEnabled);
			OnGameSpeedChanged(SettingsManager.GameSpeed);
			// Checked only here, so the lock stays as set for the menu's lifetime. Turning off
			// blocksRaycasts stops the speedrun controls from receiving clicks.
			if (Singleton<PlayerProgressManager>.Instance.TimesReachedSpaceship <= 0)
			{
				for (int i = 0; i < _speedrunObjects.Length; i++)
				{
					_speedrunObjects[i].color = Color.gray;
				}
				_speedrunCanvas.alpha = 0.5f;
				_speedrunCanvas.blocksRaycasts = false;
			}
		}

		private void OnDestroy()
		{
			if (Singleton<LocalizationManager>.Instance != null)
			{
				Singleton<LocalizationManager>.Instance.OnLangChanged -= OnLangChanged;
			}
			// These events are static on SettingsManager, so without unsubscribing they would keep
			// calling into this destroyed menu.
			SettingsManager.GameSpeedChanged -= OnGameSpeedChanged;
			SettingsManager.SpeedrunEnabledChanged -= OnSpeedrunChanged;
		}

		private void OnLangChanged()
		{
			langIcon.sprite = langIconSpHolder.GetSprite("lang_" + Singleton<LocalizationManager>.Instance.CurrentLang.ToString().ToLower() + "_icon");
		}

		private void OnLangButtonClicked()
		{
			// Picks the next language in the cycle. The icon is updated by OnLangChanged, not
			// here.
			Singleton<LocalizationManager>.Instance.ChangeLang(_languages[Singleton<LocalizationManager>.Instance.CurrentLang]);
		}

		private void OnCreditsButtonClicked()
		{
			MenuManager.Instance.OpenMenu<CreditsMenu>();
		}

		private void OnStatsButtonClicked()
		{
			MenuManager.Instance.OpenMenu<TotalProgressMenu>();
		}

		private void OnMusicSliderChanged(float volume)
		{
			// Slider steps 0 to 20 map to 0 to 100 percent in steps of 5 and to a volume of 0 to
			// 1. Step 7 shows 35% and stores 0.35.
			musicVolumePercentText.text = Mathf.RoundToInt(volume * StepVolumeSliderValue) + "%";
			SettingsManager.MusicVolume = volume / MaxVolumeSliderValue;
		}

		private void OnSoundSliderChanged(float volume)
		{
			soundVolumePercentText.text = Mathf.RoundToInt(volume * StepVolumeSliderValue) + "%";
			SettingsManager.SoundVolume = volume / MaxVolumeSliderValue;
		}

		private void OnSpeedSliderChanged(float value)
		{
			// A slider value v maps to speed v / 5 + 1, so 0 gives normal speed 1 and 5 gives
			// speed 2.
			SettingsManager.GameSpeed = value / 5f + 1f;
		}

		private void OnGameSpeedChanged(float value)
		{
			// Inverse of OnSpeedSliderChanged, rounded to a whole step: a speed of 1.4 gives step
			// 2.
			_animationSpeedSlider.value = Mathf.RoundToInt((value - 1f) * 5f);
		}

		private void OnSpeedrunChanged(bool value)
		{
			_speedrunToggle.isOn = value;
			// The speed slider can be used only while speedrun is on, and its group dims to half
			// opacity when speedrun is off.
			_animationSpeedSlider.interactable = value;
			_speedupCanvas.alpha = (value ? 1f : 0.5f);
		}

		private void OnSpeedrunToggleChanged(bool value)
		{
			SettingsManager.SpeedrunEnabled = value;
		}

		public override void OnEnterPressed()
		{
			base.OnEnterPressed();
			// Enter acts like clicking Apply, which closes the menu, but only while that button is
			// interactable.
			if (_applyButton.interactable)
			{
				_applyButton.onClick.Invoke();
			}
		}
	}
}
