/*
 * Weapon shop with one roulette per weapon level and a row of group buttons. The selected group is
 * applied to every roulette. Buying goes through a confirmation dialog and a server request.
 * Closing first turns each roulette's selected weapons into the user's upgrade legend and sends it
 * to the server, and only then plays the close animation. Init must run before OnEnable will
 * register escape handling and refresh the selections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WeaponGoldShop : MonoBehaviour, IEscapeHandler {
    public const string TriggerEntry = "Entry_";
    public const string TriggerExit = "Exit";
    public const string TriggerClose = "Close";
    public GameObject BackButton;
    public List<Image> weaponButtonsImage;
    public Color32 SelectedButtonColor = new Color32(231, 199, 20, 255);
    public Text PlayerGold;
    public WeaponGoldShopDetailCard detailCard;
    public WeaponGoldShopDialogWindow dialogWindow;
    public GoldShop goldShop;
    public List<WeaponGoldShopRoulet> Roulets;
    private int CurrentRoulet;
    private int CurrentGroup;
    private int CurrentWeaponId;
    private float colorLerpSpeed = 2;
    private bool isInitialized;
    public bool isDetailCardOpen;
    private Animator animator;
    private Action OnClose;

    private void Start() {
        animator = GetComponent<Animator>();
    }

    private void LateUpdate() {
        for (int i = 0; i < weaponButtonsImage.Count; i++) {
            // Each frame the button colors ease toward their targets, so a newly selected group
            // fades to the highlight instead of switching at once.
            Color c = (i == CurrentGroup) ? (Color)SelectedButtonColor : Color.white;
            weaponButtonsImage[i].color = Color.Lerp(weaponButtonsImage[i].color, c, Time.deltaTime * colorLerpSpeed);
        }
    }

    private void OnEnable() {
        // Until Init has run, only the gold label is updated here. After that, every enable also
        // registers for escape and refreshes each roulette's selected weapon.
        if (isInitialized) {
            MainController.RegisterEscape(this);
            foreach (var rou in Roulets) {
                rou.RefrehGroupsSelectedWeapon();
            }
        }
        UpdateUserGoldText();
    }

    public void Init(Action callback) {
        OnClose = callback;
        UpdateUserGoldText();
        RefreshGroups();
        isInitialized = true;
    }

    public void UpdateUserGoldText() {
        PlayerGold.text = DataManager.NumberFormatter(DataManager.User.Money);
    }

    #region Open/Close
    public void RouletDetailOpenClick(int level) {
        isDetailCardOpen = true;
        // Level is 1-based: level 2 fires the trigger Entry_2 and selects Roulets[1].
        animator.SetTrigger(TriggerEntry + level);
        CurrentRoulet = level - 1;
        Roulets[CurrentRoulet].SetLookButtonActive(false);
        RefreshDetailCard();
    }

    public void RouletDetailCloseClick() {
        isDetailCardOpen = false;
        animator.SetTrigger(TriggerExit);
        Roulets[CurrentRoulet].SetLookButtonActive(true);
    }

    public void SelectWeaponGroup(int group) {
        CurrentGroup = group;
        foreach (var rou in Roulets) {
            rou.SelectWeaponGroup(group);
        }
        RefreshDetailCard();
    }

    public void RouletChangeWeaponType(int weaponId) {
        detailCard.Refresh(weaponId);
    }


    public void ClickClose() {
        if (isDetailCardOpen) {
            RouletDetailCloseClick();
        } else {
            // With the detail card closed, the close animation waits until the server replies to
            // the legend. It is skipped if the object is no longer active by then.
            CalculateLegendAndSendToServer(() => {
                if (animator.gameObject.activeInHierarchy) { 
                    animator.SetTrigger(TriggerClose);
                }
            });
        }
        dialogWindow.gameObject.SetActive(false);
    }

    public void Close() {
        OnClose.Invoke();
        MainController.UnRegisterEscape(this);
        gameObject.SetActive(false);
    }
    #endregion

    private void RefreshDetailCard() {
        CurrentWeaponId = Roulets[CurrentRoulet].WeaponsGroups[CurrentGroup].SelectedWeaponId;
        RouletChangeWeaponType(CurrentWeaponId);
    }

    public void RefreshGroups() {
        foreach (var rou in Roulets) {
            rou.Init(this);
        }
    }

    public void RefreshGroupsAfterBuy() {
        foreach (var rou in Roulets) {
            rou.RefreshGroups();
        }
    }

    public void CalculateLegendAndSendToServer(Action callback) {
        // The legend is indexed [group][level], so slot [i][j] reads group i of roulette j. An
        // owned selected weapon fills the slot. Otherwise an owned weapon already in the slot
        // stays. Failing both, the highest-priority item of that group whose Status is zero or
        // more replaces it, and the slot is left as it was when there is no such item.
        int[][] legend = DataManager.User.WeaponUpgradeLegend;
        for (int i = 0; i < legend.Length; i++) {
            for (int j = 0; j < legend[i].Length; j++) {
                int weaponId = Roulets[j].WeaponsGroups[i].SelectedWeaponId;
                if (DataManager.User.WeaponsInventory[weaponId] >= 0) {
                    legend[i][j] = weaponId;
                } else {
                    if (DataManager.User.WeaponsInventory[legend[i][j]] >= 0) continue;
                    var items = Roulets[j].WeaponsGroups[i].items.FindAll(w => w.Status >= 0);
                    WeaponClass[] weps = new WeaponClass[items.Count];
                    for (int k = 0; k < items.Count; k++) {
                        weps[k] = DataManager.GameWeapons[items[k].Id];
                    }
                    // OrderBy sorts in ascending order, so Last picks the greatest Priority.
                    // Example: priorities 1, 4 and 2 pick the weapon with 4.
                    var byPriority = weps.OrderBy(x => x.Priority);
                    if (byPriority.Count() > 0) {
                        legend[i][j] = byPriority.Last().Id;
                    }
                }
            }
        }
        DataManager.User.WeaponUpgradeLegend = legend;
        // The legend is sent as UTF-8 JSON, and the callback runs whatever the reply contains.
        SWGateway.Main.Send(1, 6, new UTF8Encoding().GetBytes(JsonFx.Json.JsonWriter.Serialize(legend)), bb => {
            callback.Invoke();
        });
    }

    #region Buy
    public void TryToBuyWeapon(int weaponId) {
        WeaponClass weapon = DataManager.GameWeapons[weaponId];
        UserClass user = DataManager.User;
        string trueString = string.Format("{0} {1}?", UnityTools.Localization.LanguageManager.Get("$confirmweaponbuy"), weapon.Name);
        string falseString = string.Format("{0} {1}", UnityTools.Localization.LanguageManager.Get("$notenoughtmoney"), weapon.Name);
        // Affordability decides the dialog: a confirmation goes to BuyWeapon, and a shortfall goes
        // to OpenGoldShop(int).
        if (weapon.ActualStats().GoldPrice <= user.Money) {
            dialogWindow.Init(weaponId, MainResources.GoldShopWeapons[weaponId], true, trueString, BuyWeapon);
        } else {
            dialogWindow.Init(weaponId, MainResources.GoldShopWeapons[weaponId], false, falseString, OpenGoldShop);
        }
        dialogWindow.gameObject.SetActive(true);
    }

    public void OpenGoldShop(int weaponId) {
        WeaponClass weapon = DataManager.GameWeapons[weaponId];
        UserClass user = DataManager.User;
        // Shortfall example: a price of 900 with 650 gold asks the gold shop for 250.
        int necessaryGold = weapon.ActualStats().GoldPrice - user.Money;
        goldShop.SelectNecessaryGoldCard(necessaryGold, UpdateUserGoldText);
    }

    public void OpenGoldShop() {
        goldShop.OpenWithCallback(UpdateUserGoldText);
    }

    public void BuyWeapon(int weaponId) {
        WeaponClass weapon = DataManager.GameWeapons[weaponId];
        UserClass user = DataManager.User;
        if (weapon.ActualStats().GoldPrice <= user.Money) {
            SWGateway.Main.Send(1, 7, new byte[1] { (byte)weaponId }, bb => {
                int iii = 0;
                // A reply whose leading Int32 is above zero marks success. The bytes after it
                // carry task data, which are copied out and passed to RefreshUserTasks.
                iii = System.BitConverter.ToInt32(bb, iii);
                if (iii > 0) {
                    user.Money -= weapon.ActualStats().GoldPrice;
                    // An inventory entry of zero marks the weapon as owned, and the legend code
                    // treats any entry of zero or more as owned.
                    user.WeaponsInventory[weaponId] = 0;
                    // Level is 1-based here too, so a level 3 weapon clears the no-weapons flag of
                    // its group in Roulets[2].
                    Roulets[weapon.Level - 1].WeaponsGroups[weapon.Group].isNoAvailableWeapons = false;
                    UpdateUserGoldText();
                    RefreshGroupsAfterBuy();
                    RefreshDetailCard();
                    // Example: a 12-byte reply keeps its last 8 bytes for the task refresh.
                    byte[] newBb = new byte[bb.Length - sizeof(int)];
                    System.Buffer.BlockCopy(bb, sizeof(int), newBb, 0, newBb.Length);
                    DataManager.User.RefreshUserTasks(newBb);
                }
            });
        }
    }
    #endregion

    #region IEscapeHandler
    public void EscapeHandler() {
        ClickClose();
    }
    #endregion
}
