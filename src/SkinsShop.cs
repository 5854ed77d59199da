/*
 * Skin shop window. Show rebuilds cards for the skins the user lacks, cheapest first, and shows a
 * placeholder text when none remain. A purchase runs from the card to TryToBuySkin, then to a
 * confirmation dialog, then to ClickBuy. ClickBuy sends the skin id to the server and, on a
 * positive reply, debits gold, records the skin, removes its card and refreshes the gold displays.
 * When gold is short, the dialog leads to the gold shop instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkinsShop : MonoBehaviour, IEscapeHandler {

    public RectTransform CardPanel;
    public SkinCard prefSkinCard;

    public UnityEngine.UI.Text UserGold;

    private List<SkinCard> skinCards = new List<SkinCard>();

    public GameObject textDescritpion;

    public GoldShop goldShop;
    public WeaponGoldShopDialogWindow dialogWindow;

    public void Show() {
        // The card list is cleared together with the panel's children, so it matches only the
        // cards created below.
        skinCards.Clear();
        MainController.RegisterEscape(this);
        UserGold.text = DataManager.NumberFormatter(DataManager.User.Money);
        foreach (Transform child in CardPanel) {
            Destroy(child.gameObject);
        }
        var list = DataManager.Skins.OrderBy(f => f.Value.GoldPrice);
        foreach (var skin in list) {
            if (DataManager.User.Skins.Contains(skin.Key)) continue;
            SkinCard card = Instantiate(prefSkinCard, CardPanel);
            card.Init(skin.Key, this);
            skinCards.Add(card);
        }
        textDescritpion.SetActive(skinCards.Count == 0);
        gameObject.SetActive(true);
    }

    public void Close() {
        MainController.UnRegisterEscape(this);
        gameObject.SetActive(false);
    }

    public void RefreshUserGold() {
        UserGold.text = DataManager.NumberFormatter(DataManager.User.Money);
    }

    #region Buy
    public void TryToBuySkin(int skinId) {
        SkinClass skin = DataManager.Skins[skinId];
        UserClass user = DataManager.User;
        string trueString = string.Format("{0} {1}?", UnityTools.Localization.LanguageManager.Get("$confirmweaponbuy"), UnityTools.Localization.LanguageManager.Get("$" + skin.Name));
        string falseString = string.Format("{0} {1}", UnityTools.Localization.LanguageManager.Get("$notenoughtmoney"), UnityTools.Localization.LanguageManager.Get("$" + skin.Name));
        // The dialog's callback is chosen here: affordable skins confirm through ClickBuy, and
        // otherwise OpenGoldShop(int) receives the skin id to work out the shortfall.
        if (skin.GoldPrice <= user.Money) {
            dialogWindow.Init(skinId, MainResources.GetSkinPreview(skinId), true, trueString, ClickBuy);
        } else {
            dialogWindow.Init(skinId, MainResources.GetSkinPreview(skinId), false, falseString, OpenGoldShop);
        }
        dialogWindow.gameObject.SetActive(true);
    }

    public void ClickBuy(int id) {
        UserClass user = DataManager.User;
        SkinClass skin = DataManager.Skins[id];
        // The price is checked against the current money again before anything is sent.
        if (skin.GoldPrice <= user.Money) {
            SWGateway.Main.Send(1, 11, System.BitConverter.GetBytes(skin.Id), bb => {
                int iii = 0;
                // The reply's first four bytes are read as an Int32. A value above zero means the
                // purchase succeeded; any other value leaves local state unchanged.
                iii = System.BitConverter.ToInt32(bb, iii);
                if (iii > 0) {
                    user.Money -= skin.GoldPrice;
                    // The new id is appended and the array is sorted again, which keeps User.Skins
                    // in ascending order.
                    user.Skins = user.Skins.Concat(new[] { skin.Id }).OrderBy(sk => sk).ToArray();
                    var card = skinCards.Find(f => f.SkinId == skin.Id);
                    skinCards.Remove(card);
                    Destroy(card.gameObject);
                    RefreshUserGold();
                    MainController.instance.UpdateUserGoldUI();
                    textDescritpion.SetActive(skinCards.Count == 0);
                }
            });
        }
    }

    public void OpenGoldShop(int skinId) {
        SkinClass skin = DataManager.Skins[skinId];
        UserClass user = DataManager.User;
        // Shortfall example: a price of 500 with 320 gold gives 180. That amount goes to the gold
        // shop together with a callback that refreshes this window's gold label.
        int necessaryGold = skin.GoldPrice - user.Money;
        goldShop.SelectNecessaryGoldCard(necessaryGold, UpdateUserGoldText);
    }

    public void OpenGoldShop() {
        goldShop.OpenWithCallback(UpdateUserGoldText);
    }

    public void UpdateUserGoldText() {
        UserGold.text = DataManager.NumberFormatter(DataManager.User.Money);
    }
    #endregion

    #region IEscapeHandler
    public void EscapeHandler() {
        Close();
    }
    #endregion
}
