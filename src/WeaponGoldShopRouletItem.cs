/*
 * One weapon entry in a roulette scroll. Init copies the weapon's data from DataManager, finds the
 * WeaponGoldShop with FindObjectOfType and sets the owned or buy stamp. Refresh runs on every
 * enable and repeats Init, so ownership changes show when the item reappears. Clicks select the
 * item in its scroll, open the detail card if it is closed, or ask the shop to buy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class WeaponGoldShopRouletItem : MonoBehaviour
{
    public int Id;
    public int Group;
    public int Status;
    public int Level;
    private RectTransform _rect;
    public Text Name;
    public Image WeaponImage;
    public Image Fader;
    public GameObject AvailableStamp;
    public GameObject BuyStamp;
    public Text Price;

    public WeaponClass weapon;

    private WeaponGoldShop weaponGoldShop;
    private RouletScroll weaponGroup;
    bool isActive = true;

    /// <summary>
    /// Fetches the RectTransform on first use and caches it.
    /// </summary>
    public RectTransform Rect
    {
        get
        {
            if (_rect == null)
            {
                _rect = GetComponent<RectTransform>();
            }
            return _rect;
        }
    }

    void OnEnable()
    {
        Refresh();
    }

    public void Init(int weaponId, RouletScroll _weaponGroup)
    {
        weaponGoldShop = FindObjectOfType<WeaponGoldShop>();
        weaponGroup = _weaponGroup;
        Status = DataManager.User.WeaponsInventory[weaponId];
        weapon = DataManager.GameWeapons[weaponId];
        Id = weapon.Id;
        Group = weapon.Group;
        WeaponImage.sprite = MainResources.GoldShopWeapons[weaponId];
        Name.text = weapon.Name;
        Level = weapon.Level;
        CheckButtons();
        gameObject.SetActive(true);
    }

    public void Refresh()
    {
        // Skipped before the first Init, while weapon is still null, and while SetActiveButtons
        // has switched the item off.
        if(weapon != null && isActive)
            Init(weapon.Id, weaponGroup);
    }

    public void ClickDetails()
    {
        weaponGroup.SelectItem(Id);
        if (!weaponGoldShop.isDetailCardOpen)
            weaponGoldShop.RouletDetailOpenClick(Level);
    }

    public void ClickBuy()
    {
        weaponGoldShop.TryToBuyWeapon(Id);
    }

    /// <summary>
    /// Switching off hides both stamps and disables the Button. Switching on runs Init, whose
    /// CheckButtons shows the right stamp again.
    /// </summary>
    public void SetActiveButtons(bool value)
    {
        isActive = value;
        AvailableStamp.SetActive(value);
        BuyStamp.SetActive(value);
        GetComponent<Button>().enabled = value;
        if (value)
        {
            Init(Id, weaponGroup);
        }
    }

    private void CheckButtons()
    {
        // Owned when the inventory value is 0 or more. The price label is written only for weapons
        // not yet bought.
        if (Status >= 0)
        {
            BuyStamp.SetActive(false);
            AvailableStamp.SetActive(true);
        }
        else
        {
            Price.text = DataManager.NumberFormatter(weapon.Stats.First().GoldPrice);
            BuyStamp.SetActive(true);
            AvailableStamp.SetActive(false);
        }
    }
}
