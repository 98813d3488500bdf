/*
 * Shows the weapons of one group as a row of selectable cards and drives the equip and sell
 * buttons for the selected card. SetModel rebuilds the cards from the global inventory and selects
 * the first one. Card clicks go through OnCardSelected, which keeps exactly one card selected and
 * refreshes the buttons. Selling takes two clicks: the sell button swaps in a confirmation button
 * that shows the price. The confirmation click then removes the card and selects a neighbour, or
 * raises WeaponGroupSold once the group is empty. SetMercenary must run before any card is
 * selected, because the button refresh reads the mercenary's type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
  public class WeaponScroll : MonoBehaviour
  {
    /// <summary>
    /// The empty delegate lets the event be raised with no subscribers.
    /// </summary>
    public event Action WeaponGroupSold = delegate { };

    [SerializeField] private RectTransform _content;
    [SerializeField] private WeaponCard _cardPrefab;
    [SerializeField] private Button _equipButton;
    [SerializeField] private Button _sellButton;
    [SerializeField] private Button _sellConfirmation;
    [SerializeField] private TextMeshProUGUI _sellPrice;
    [SerializeField] private TextMeshProUGUI _equipText;
    [SerializeField] private CanvasGroup _buttonsGroup;
    [SerializeField] private ScrollRect _scrollRect;
    [SerializeField] private Image _equipIcon;

    private readonly List<WeaponCard> _cards = new List<WeaponCard>();
    private Coroutine _clampPositionCoroutine;
    private Mercenary _mercenary;

    private void Awake()
    {
      _equipButton.onClick.AddListener(OnEquipClick);
      _sellButton.onClick.AddListener(OnSellClick);
      _sellConfirmation.onClick.AddListener(OnSellConfirmationClick);
    }

    private void OnEquipClick()
    {
      // A missing selection is ignored, so the handler is harmless when the list is empty.
      var selected = _cards.FirstOrDefault(x => x.IsSelected);
      if (selected == null)
      {
        return;
      }

      // A weapon whose owner type already matches the mercenary is the equipped one, so the same
      // button toggles between unequip and equip.
      if (selected.Weapon.OwnerType == _mercenary.Type)
      {
        _mercenary.UneqipWeapon();
      }
      else
      {
        _mercenary.EquipWeapon(selected.Weapon);
      }

      // Every card is refreshed, not just the selected one, because equipping one weapon can
      // change how the others look.
      foreach (var card in _cards)
      {
        card.Refresh();
      }

      // Passing false also leaves sell mode if it was active.
      UpdateButtons(false);
    }

    private void OnSellClick()
    {
      UpdateButtons(sellMode: true);
    }

    private void OnSellConfirmationClick()
    {
      var selected = _cards.FirstOrDefault(x => x.IsSelected);
      if (selected == null)
      {
        return;
      }

      Singleton<GlobalInventory>.Instance.SellWeapon(selected.Weapon);
      // The index is captured before removal and capped at the new last index. With five cards and
      // index 4 removed, idx becomes 3, which is the previous card. With index 1 removed, idx
      // stays 1, which is now the following card.
      var idx = Mathf.Clamp(_cards.IndexOf(selected), 0, _cards.Count - 2);
      _cards.Remove(selected);

      selected.SmoothDestroy();

      // The index is only used when cards remain.
      if (_cards.Count > 0)
      {
        OnCardSelected(_cards[idx]);
        UpdateContentAlignment();
        ClampPosition();
      }
      else
      {
        WeaponGroupSold();
      }
    }

    public void SetMercenary(Mercenary mercenary)
    {
      _mercenary = mercenary;
    }

    public void SetModel(WeaponGroup group)
    {
      // Destroyed children disappear at the end of the frame, so _cards is cleared separately
      // rather than read back from _content.
      foreach (Transform t in _content)
      {
        Destroy(t.gameObject);
      }

      _cards.Clear();
      var weapons = Singleton<GlobalInventory>.Instance.GetWeapons(group);
      if (weapons.Count > 0)
      {
        foreach (var weapon in weapons)
        {
          var card = Instantiate(_cardPrefab, _content, false);
          card.Init(weapon);
          card.Selected += OnCardSelected;
          _cards.Add(card);
        }

        // Selection is set directly here; the UpdateButtons call at the end reads it.
        _cards.First().IsSelected = true;
        _scrollRect.velocity = Vector2.zero;

        UpdateContentAlignment();
        // Position is reset after the anchors change, so each group starts scrolled to its
        // beginning.
        _content.anchoredPosition = Vector2.zero;
      }

      UpdateButtons(false);
    }

    private void OnCardSelected(WeaponCard selected)
    {
      foreach (var card in _cards)
      {
        card.IsSelected = false;
      }

      selected.IsSelected = true;
      UpdateButtons(false);
    }

    private void UpdateButtons(bool sellMode)
    {
      // With no selection, the button group is dimmed and made unclickable instead of hidden.
      var selected = _cards.FirstOrDefault(x => x.IsSelected);
      if (selected == null)
      {
        _buttonsGroup.blocksRaycasts = false;
        _buttonsGroup.alpha = 0.5f;

        _equipText.enabled = false;
      }
      else
      {
        _buttonsGroup.blocksRaycasts = true;
        _buttonsGroup.alpha = 1f;

        if (selected.Weapon.OwnerType == _mercenary.Type)
        {
          _equipText.text = Singleton<LocalizationManager>.Instance.Get("ui.weaponequip.untake");
          _equipIcon.sprite = Sprites.GetSprite("icon_unequip");
          _equipIcon.SetNativeSize();
        }
        else
        {
          _equipText.text = Singleton<LocalizationManager>.Instance.Get("ui.weaponequip.take");
          _equipIcon.sprite = Sprites.GetSprite("icon_equip");
          _equipIcon.SetNativeSize();
        }

        _equipText.enabled = true;
      }

      // In sell mode the confirmation button replaces the sell button; any other call restores the
      // sell button.
      if (sellMode)
      {
        if (selected != null)
        {
          _sellPrice.text = selected.Weapon.Settings.SellPrice.ToString();
        }
        _sellButton.gameObject.SetActive(false);
        _sellConfirmation.gameObject.SetActive(true);
      }
      else
      {
        _sellButton.gameObject.SetActive(true);
        _sellConfirmation.gameObject.SetActive(false);
      }
    }

    private void UpdateContentAlignment()
    {
      // Up to four cards are centred; with five or more, the content is pinned to its left edge so
      // it scrolls from the start.
      var pivot = _cards.Count <= 4 ? new Vector2(0.5f, 0.5f) : new Vector2(0f, 0.5f);
      _content.SetPivot(pivot);
      _content.anchorMin = pivot;
      _content.anchorMax = pivot;
    }

    private void ClampPosition()
    {
      // Only one clamp loop runs at a time; a new sale restarts the half-second window.
      if (_clampPositionCoroutine != null)
      {
        StopCoroutine(_clampPositionCoroutine);
      }

      _clampPositionCoroutine = StartCoroutine(ClampPositionCoroutine());
    }

    private IEnumerator ClampPositionCoroutine()
    {
      // we clamp it multiple times to bypass onDragEnd animation
      var time = 0.5f;
      while (time > 0)
      {
        _scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(_scrollRect.horizontalNormalizedPosition);
        yield return null;
        time -= Time.deltaTime;
      }
    }
  }
}
