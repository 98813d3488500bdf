/*
 * Connects the child tab buttons to the weapon scroll. A tab click or the sale of a group's last
 * weapon picks which group is shown. Init must be called to set the mercenary and initialise the
 * tabs before anything is selected.
 */
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
  public class WeaponTabPanel : MonoBehaviour
  {
    [SerializeField] private WeaponScroll _weaponScroll;
    [SerializeField] private InventoryAmmoPanel[] _ammoPanels;

    private WeaponTabButton[] _tabs;

    public void Init(Mercenary model)
    {
      _weaponScroll.SetMercenary(model);

      _tabs = GetComponentsInChildren<WeaponTabButton>();
      foreach (var tab in _tabs)
      {
        tab.Selected += OnTabSelected;
        tab.Init(_ammoPanels);
      }

      SelectAvailableTab();
    }

    private void Awake()
    {
      // Subscribed in Awake so the handler is attached before Init, and removed again in
      // OnDestroy.
      _weaponScroll.WeaponGroupSold += OnWeaponGroupSold;
    }

    private void OnDestroy()
    {
      _weaponScroll.WeaponGroupSold -= OnWeaponGroupSold;
    }

    private void OnWeaponGroupSold()
    {
      SelectAvailableTab();
    }

    private void OnTabSelected(WeaponGroup selectedGroup)
    {
      // All tabs are cleared first, so at most one stays selected.
      foreach (var button in _tabs)
      {
        button.IsSelected = false;
      }

      var selectedButon = _tabs.FirstOrDefault(x => x.WeaponGroup == selectedGroup);
      if (selectedButon != null)
      {
        selectedButon.IsSelected = true;
      }

      _weaponScroll.SetModel(selectedGroup);
    }

    private void SelectAvailableTab()
    {
      var groups = Singleton<GlobalInventory>.Instance.GetAvailableWeaponGroups();
      // With no available groups, FirstOrDefault passes the default WeaponGroup value on to the
      // tabs and the scroll.
      OnTabSelected(groups.FirstOrDefault());
    }
  }
}
