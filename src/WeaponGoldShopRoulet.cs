/*
 * Builds and drives one level of the gold-shop weapon roulette, with one scroll per weapon group.
 * Init fills each scroll with DataManager weapons of that group and this RouletLevel and
 * preselects the user's upgrade weapon. Init also disables a group when the roulette one level
 * below, read through WeaponGoldShop.Roulets, reports no available weapons in it, so lower levels
 * must be initialised first. Scroll callbacks come back here to show or hide the look button and
 * to update the shop's detail card.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WeaponGoldShopRoulet : MonoBehaviour
{
    public CanvasGroup LookButton;
    private List<RouletScroll> _weaponGroups;
    public int RouletLevel;
    /// <summary>
    /// RouletLevel counts from 1. This is the zero-based index into WeaponUpgradeLegend rows and
    /// Roulets, so level 2 reads index 1 and checks the roulette at index 0.
    /// </summary>
    private int RouletLevelInArray { get { return RouletLevel - 1; } }
    public WeaponGoldShopRouletItem prefGoldShopWeaponItem;
    public RouletScroll Pistols;
    public RouletScroll Shotguns;
    public RouletScroll Automatic;
    public RouletScroll Snipers;
    public AudioClip RouletSound;
    WeaponGoldShop weaponGoldShop;
    private int selectedGroup;
    public List<RouletScroll> WeaponsGroups
    {
        get { return _weaponGroups; }
    }
    public float distanceBetweenItems = 200f;
    public int VisibleElements = 3;

    public void Init(WeaponGoldShop _weaponGoldShop)
    {
        weaponGoldShop = _weaponGoldShop;
        // On a repeated Init, the old scroll items are cleared before the list is rebuilt.
        if (_weaponGroups != null)
        {
            foreach (RouletScroll weaponGroup in WeaponsGroups)
            {
                weaponGroup.ClearContent();
            }
            _weaponGroups.Clear();
        }
        // List position is the group index i that Init matches against each weapon's Group, so
        // index 0 is Pistols and 3 is Snipers.
        _weaponGroups = new List<RouletScroll>
        {
            Pistols,
            Shotguns,
            Automatic,
            Snipers
        };
        for (int i = 0; i < _weaponGroups.Count; i++)
        {
            var nonAvailWeapons = DataManager.GameWeapons.Where(w => w.Value.Group == i && w.Value.Level == RouletLevel && DataManager.User.WeaponsInventory[w.Value.Id] < 0)
                .OrderByDescending(x => x.Value.Priority);
            var availWeapons = DataManager.GameWeapons.Where(w => w.Value.Group == i && w.Value.Level == RouletLevel && DataManager.User.WeaponsInventory[w.Value.Id] >= 0)
                .OrderByDescending(x => x.Value.Priority);

            // Not-owned weapons go in first and owned ones after; each set is sorted by descending
            // priority.
            InstantiateItems(i, nonAvailWeapons);
            InstantiateItems(i, availWeapons);

            // The preselected weapon comes from the user's upgrade legend for this group and
            // level. It becomes -1 when nothing in the group is owned at this level.
            int weaponId = DataManager.User.WeaponUpgradeLegend[i][RouletLevelInArray];
            if (availWeapons.Count() <= 0)
            {
                weaponId = -1;
            }
            _weaponGroups[i].Init(weaponId, distanceBetweenItems,
                new OnRouletScrollHandler(SetLookButtonActive),
                new OnRouletSelectHandler(SetDetailCardInfo));

            // Level 1 has no lower roulette, so none of its groups are disabled here.
            if (RouletLevelInArray - 1 >= 0)
            {
                if (weaponGoldShop.Roulets[RouletLevelInArray - 1]._weaponGroups[i].isNoAvailableWeapons)
                {
                    DisableGroup(i, true);
                }
            }
        }
    }
    private void InstantiateItems(int groupIndex, IEnumerable<KeyValuePair<int, WeaponClass>> group)
    {
        foreach (var weaponClass in group)
        {
            // A weapon with a special price is listed only once it is owned. Weapons without one
            // are always listed.
            var hasNoSpecialPrice = string.IsNullOrEmpty(weaponClass.Value.Stats.First().SpecialPrice);
            var isSpecialPurchased = !string.IsNullOrEmpty(weaponClass.Value.Stats.First().SpecialPrice) && DataManager.User.WeaponsInventory[weaponClass.Value.Id] >= 0;
            if (hasNoSpecialPrice || isSpecialPurchased)
            {
                var rouletItem = Instantiate(prefGoldShopWeaponItem, _weaponGroups[groupIndex].contentPanel);
                rouletItem.Init(weaponClass.Key, _weaponGroups[groupIndex]);
                _weaponGroups[groupIndex].AddItem(rouletItem);
            }
        }
    }

    /// <summary>
    /// Shows only the chosen scroll, and shows the look button only if that group is enabled.
    /// </summary>
    public void SelectWeaponGroup(int weaponGroup)
    {
        selectedGroup = weaponGroup;
        LookButton.gameObject.SetActive(!_weaponGroups[weaponGroup].isDisabled);

        for (var i = 0; i < _weaponGroups.Count; i++)
        {
            if (i == weaponGroup)
            {
                _weaponGroups[i].gameObject.SetActive(true);
            }
            else
            {
                _weaponGroups[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// This only re-enables groups: a group is unlocked once the lower-level roulette has available
    /// weapons in it. Every scroll then refreshes its items.
    /// </summary>
    public void RefreshGroups()
    {
        for (var i = 0; i < _weaponGroups.Count; i++)
        {
            if (RouletLevelInArray - 1 >= 0)
            {
                if (weaponGoldShop.Roulets[RouletLevelInArray - 1]._weaponGroups[i].isNoAvailableWeapons == false)
                {
                    DisableGroup(i, false);
                }
            }
            _weaponGroups[i].RefreshItems();
        }
    }

    /// <summary>
    /// Reselects each group's legend weapon, skipping groups that report no available weapons.
    /// </summary>
    public void RefrehGroupsSelectedWeapon()
    {
        for (var i = 0; i < _weaponGroups.Count; i++)
        {
            if (_weaponGroups[i].isNoAvailableWeapons == false)
                _weaponGroups[i].SelectItem(DataManager.User.WeaponUpgradeLegend[i][RouletLevelInArray]);
        }
    }

    /// <summary>
    /// Next maps to the scroll's DownButton and Previous to its UpButton.
    /// </summary>
    public void NextItem()
    {
        _weaponGroups[selectedGroup].DownButton();
    }
    public void PreviousItem()
    {
        _weaponGroups[selectedGroup].UpButton();
    }
    public void SetLookButtonActive(bool value)
    {
        // While the detail card is open the look button stays hidden, whatever value is passed.
        if (weaponGoldShop.isDetailCardOpen)
            value = false;
        LookButton.gameObject.SetActive(value);
    }
    public void SetDetailCardInfo(int weaponId)
    {
        weaponGoldShop.RouletChangeWeaponType(weaponId);
    }
    public void ShowDetails()
    {
        weaponGoldShop.RouletDetailOpenClick(RouletLevel);
    }
    /// <summary>
    /// Disabling turns off the scroll component, its ScrollRect and its EventTrigger, so the group
    /// neither scrolls nor reacts. Enabling restores all three.
    /// </summary>
    private void DisableGroup(int groupId, bool value)
    {

        _weaponGroups[groupId].DisableGroup(value);
        _weaponGroups[groupId].enabled = !value;
        _weaponGroups[groupId].GetComponent<ScrollRect>().enabled = !value;
        _weaponGroups[groupId].GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = !value;
        // The look button follows the selected group and stays hidden while the detail card is open.
        SetLookButtonActive(!_weaponGroups[selectedGroup].isDisabled);
    }
    /// <summary>
    /// No sound plays when no clip is assigned.
    /// </summary>
    public void PlaySound()
    {
        if (RouletSound != null)
        {
            AudioManager.PlayClip(RouletSound);
        }
    }
}
