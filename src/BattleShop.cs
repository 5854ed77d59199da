/*
 * Runs the in-battle weapon shop, holding one chosen weapon for each weapon group, with -1 meaning
 * that group has nothing bought. Init puts the first weapon of the first group into slot 0 and
 * selects it. Show stores the callbacks and the player's money, then builds one card per slot. A
 * filled slot offers an upgrade or the next weapon in its group, and an empty slot offers the
 * group's first weapon. Card clicks are checked and passed on to the stored callbacks, and the
 * selected weapon id is kept in a static field that every instance shares.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityTools.Localization;

public class BattleShop : MonoBehaviour
{
    public ShopCard[] Cards;

    /// <summary>
    /// Indexed by group; its length sets how many cards Show builds, so Cards needs at least that
    /// many entries.
    /// </summary>
    int[] _buyedWeapons = new int[] { -1, -1, -1, -1 };

    int _money;

    /// <summary>
    /// Static, so the last Show on any instance decides which callbacks run.
    /// </summary>
    static System.Action<ShopCard> _select;
    static System.Action<ShopCard> _buy;
    static System.Action<int> _spawn;

    static int _selected;
    

    public void Init()
    {
        _buyedWeapons[0] = DataManager.User.WeaponUpgradeLegend.First().First();
        SetSelected(_buyedWeapons[0]);
    }

    public int WeaponGroupsCount()
    {
        return _buyedWeapons.Length;
    }

    public static int CurrentWeapon
    {
        get
        {
            return _selected;
        }
        
    }

    public static void SetSelected(int currentWeapon)
    {
        _selected = currentWeapon;
    }

    public int GetWeaponBuyStatus(int groupId)
    {
        return _buyedWeapons[groupId];
    }

    public void Buy(int group, int weaponId)
    {
        _buyedWeapons[group] = weaponId;
    }

    public void Show(Dictionary<int, WeaponClass> GameWeapons, int playerMoney,Action<ShopCard> onSelect, Action<ShopCard> onBuy, Action<int> onSpawn )
    {
        _select = onSelect;
        _buy = onBuy;
        _spawn = onSpawn;
        _money = playerMoney;

        for (int i = 0; i < _buyedWeapons.Length; i++)
        {
            // A cost of -1 stays when nothing can be bought, and CardClickBuy rejects it.
            int cost = -1;
            float[] parametrs = new float[3];
            bool editMode = false;
            var weaponId = _buyedWeapons[i];
            int nextLavel = 1;
            int[] weaponGroup = DataManager.User.WeaponUpgradeLegend[i];
            string[] info = null;

            if (weaponId >= 0)
            {
                editMode = true;
                WeaponClass nextWeapon;

                int nextWeaponId = -1;
                int userWeaponLevel = DataManager.User.WeaponsInventory[weaponId];
                // Finds the weapon after weaponId in its group: with group {3,5,8}, weapon 5 gives
                // 8, while weapon 8, being last, leaves -1.
                for (int j = 0; j < weaponGroup.Length; j++)
                {
                    if (weaponGroup[j] == weaponId && j != weaponGroup.Length - 1)
                    {
                        nextWeaponId = weaponGroup[j+1];
                    }
                }
                
                if(GameWeapons.TryGetValue(nextWeaponId, out nextWeapon))
                {
                    nextWeaponId = nextWeapon.Id;
                    int nextWeaponLevel = DataManager.User.WeaponsInventory[nextWeaponId];

                    // While the current weapon still has upgrades left, the card offers its
                    // upgrade: with UpgradesCount 3, levels 0 and 1 get an upgrade price, and
                    // level 2 moves on to the next weapon if its inventory level is non-negative.
                    if(userWeaponLevel >= 0 && userWeaponLevel < GameWeapons[weaponId].UpgradesCount - 1)
                    {
                        nextLavel = GameWeapons[weaponId].Level;
                        cost = GameWeapons[weaponId].UpgradeStats().UpgradePrice;               
                        info = GameWeapons[weaponId].GetUpgradedParametrInfo();
                    }
                    else if(nextWeaponLevel >= 0)
                    {
                        nextLavel = nextWeapon.Level;
                        cost = nextWeapon.ActualStats().MoneyPrice;
                    }
                }
                else if(userWeaponLevel >= 0 && userWeaponLevel < GameWeapons[weaponId].UpgradesCount - 1)
                {
                    nextLavel = GameWeapons[weaponId].Level;
                    cost = GameWeapons[weaponId].UpgradeStats().UpgradePrice;
                    info = GameWeapons[weaponId].GetUpgradedParametrInfo();
                }

                parametrs = GameWeapons[weaponId].GetWeaponParametrs();
            }
            else
            {
                // An empty slot offers its group's first weapon at purchase price, not in edit
                // mode.
                weaponId = weaponGroup.First();
                cost = GameWeapons[weaponId].ActualStats().MoneyPrice;
                parametrs = GameWeapons[weaponId].GetWeaponParametrs();
            }
            var image = BattleResources.GetWeaponImage(weaponId);
            // Affordability is judged against playerMoney, and a card is marked selected when its
            // weapon id equals the shared selection.
            Cards[i].Build(weaponId, i, GameWeapons[weaponId].Level, nextLavel, parametrs, cost, _selected == weaponId, playerMoney >= cost, editMode, image, info);
            Cards[i].Title.text = GameWeapons[weaponId].Name;
        }

        gameObject.SetActive(true);

    }

    public void ClickSpawn()
    {
        _spawn(_selected);
    }

    /// <summary>
    /// Passes the card to the select callback only when the card allows selection.
    /// </summary>
    public void CardClickSelect(ShopCard sc)
    {
        

        if (sc.CanSelected)
        {
            if (_select != null)
            {
                _select(sc);
            }

            if (_buyedWeapons[sc.Group] != sc.CurrentId)
                return;
        }
    }

    public void CardClickBuy(ShopCard sc)
    {
        // Money is the value captured in the last Show; it is not updated after a purchase until
        // Show runs again. A cost of -1 means the card has nothing to sell.
        if (sc.Cost > _money || sc.Cost < 0)
        {
            return;
        }

        sc.RefreshUpgradeInfo();

        if (_buy != null)
        {
            _buy(sc);
        }
    }

    /// <summary>
    /// Requires the options prefab from BattleResources to be loaded; zero sizeDelta and
    /// anchoredPosition make the window cover exactly what its anchors span inside the shop.
    /// </summary>
    public void ClickOptions()
    {
        var opt = Instantiate(BattleResources.GetOptionsWin());
        opt.transform.SetParent(transform);
        opt.transform.localScale = Vector3.one;

        opt.GetComponent<RectTransform>().sizeDelta =new Vector2(0,0);
        opt.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        var ow = opt.GetComponent<OptionsWindow>();

        // The first callback writes the four settings back, converting the control index to
        // MobileControlType. The second destroys the window and, when exit is requested, asks for
        // confirmation with FightEndQuit as the action.
        ow.Open(SettingsManager.SoundEnabled, SettingsManager.MusicEnabled,(int)SettingsManager.Control, SettingsManager.Language,(s,m,c,l)=> 
        {
            SettingsManager.SoundEnabled = s;
            SettingsManager.MusicEnabled = m;
            SettingsManager.Control = (MobileControlType)c;
            SettingsManager.Language = l;
        },
        (exit)=> 
        {
            Destroy(opt);
            if (exit)
            {
                AlertManager.Query(LanguageManager.Get("$exitgame"), LanguageManager.Get("$bexitquery"), 
                    new UnityEngine.Events.UnityAction[] { BattleController.FightEndQuit }
                    );
                
            }
        });
    }
}
