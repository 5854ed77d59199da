/*
 * Shop chooser panel that registers for the escape key while shown and rewrites the user's
 * formatted gold total every frame after updates.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopSelector : MonoBehaviour, IEscapeHandler {
    public Text UserGoldText;
    public Button GoldShop;

    public void Show() {
        MainController.RegisterEscape(this);
        gameObject.SetActive(true);
    }
    public void Close() {
        MainController.UnRegisterEscape(this);
        gameObject.SetActive(false);
    }

    #region IEscapeHandler
    public void EscapeHandler() {
        Close();
    }
    #endregion

    public void LateUpdate() {
        UserGoldText.text = DataManager.NumberFormatter(DataManager.User.Money);
    }
}
