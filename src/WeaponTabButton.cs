/*
 * A tab button for one weapon group. Init must run first: it derives the group from the configured
 * weapon type and finds the ammo panel for that group's ammo type. Selecting the tab updates the
 * animator, the ammo panel and the tab and weapon icons. A click does not select the tab itself;
 * it only reports the group to listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
  public class WeaponTabButton : MonoBehaviour
  {
    public event Action<WeaponGroup> Selected = delegate { };
    [SerializeField] private WeaponType _weaponType;
    [SerializeField] private Image _weaponIcon;
    [SerializeField] private Image _tabImage;
    [SerializeField] private Button _button;
    [SerializeField] private Animator _animator;

    private bool _isSelected;
    private InventoryAmmoPanel _ammoPanel;

    public bool IsSelected
    {
      get
      {
        return _isSelected;
      }

      set
      {
        // Repeated assignments are skipped, so the animator and ammo panel only see real changes.
        if (_isSelected == value)
        {
          return;
        }

        _isSelected = value;
        // The animator bool is named after the group, so each group needs a matching parameter.
        _animator.SetBool(WeaponGroup.ToString(), value);
        _ammoPanel.IsSelected = value;
        Refresh();
      }
    }

    public WeaponGroup WeaponGroup { get; private set; }

    public void Init(IEnumerable<InventoryAmmoPanel> panels)
    {
      WeaponGroup = _weaponType.GetGroup();
      // First throws if no panel has this group's ammo type.
      _ammoPanel = panels.First(x => x.AmmoType == WeaponGroup.GetAmmoType());
    }

    private void Start()
    {
      Refresh();
      _button.onClick.AddListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
      // Clicking the active tab does nothing.
      if (_isSelected)
      {
        return;
      }

      Selected(WeaponGroup);
    }

    private void Refresh()
    {
      _tabImage.sprite = IsSelected ? Sprites.GetSprite("tab_on") : Sprites.GetSprite("tab_off");

      var have = Singleton<GlobalInventory>.Instance.HaveWeapons(WeaponGroup);
      string spriteName;
      // Icon priority: selected shows the highlight, owned shows the weapon type, otherwise the
      // disabled icon. The button is clickable only when the group has weapons.
      if (IsSelected)
      {
        spriteName = WeaponGroup + "_highlight";
      }
      else if (have)
      {
        spriteName = _weaponType.ToString();
      }
      else
      {
        spriteName = WeaponGroup + "_disabled";
      }

      _button.interactable = have;
      _weaponIcon.sprite = Sprites.GetSprite(spriteName);
      _weaponIcon.SetNativeSize();
    }
  }
}
