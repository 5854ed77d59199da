/*
 * Shows a purchase card window for a seasonal event. Init(false) hides the window unless the event
 * is active and its state flag 0 is unset, and binds the shop card to its product data whenever
 * the event is active. Init(true) opens the window without binding the card. Close sets flag 0, so
 * later automatic Init calls keep the window hidden, and it shows pumpTimer again.
 */
using UnityEngine;

public class HalloweenCardWindow : MonoBehaviour, IEscapeHandler {
    public GameObject pumpTimer;
    public EventsTypes eventName;
    public GoldShopCard shopCard;
    public int entryKey;
    public GoldShop goldShop;
    public void Init(bool manual) {
        if (!manual) {
            if (!EventsManager.GetEventStatus(eventName)) {
                gameObject.SetActive(false);
            } else {
                gameObject.SetActive(true);
                goldShop.GetCardIndexByKey(shopCard.googleKey);
                int index = goldShop.GetCardIndexByKey(shopCard.googleKey);
                // The card is set up with its shop index and product data, and its gold updates
                // are forwarded to the shop.
                shopCard.Init(index);
                shopCard.SetPurchaseInfo(goldShop.GetProductData(shopCard.googleKey));
                shopCard.OnUserGoldUpdate += goldShop.UpdateUserGold;
                // Flag 0 records that the window was already closed once.
                if (EventsManager.GetState(eventName, 0)) {
                    gameObject.SetActive(false);
                } else {
                    // Registered so that the escape key reaches EscapeHandler, which closes the
                    // window.
                    MainController.RegisterEscape(this);
                    pumpTimer.SetActive(false);
                    gameObject.SetActive(true);
                }
            }
        } else {
            gameObject.SetActive(true);
            MainController.RegisterEscape(this);
            pumpTimer.SetActive(false);
        }
    }

    public void OpenHalloweenCard() {
        Init(true);
        GoogleAnalytics.Log(StatEventGroup.UsersActions, "PumpkinButtonPress", "PumpkinButtonPress", 1);

    }

    public void Close() {
        if (!EventsManager.GetState(eventName, 0)) {
            EventsManager.SetState(eventName, 0, true);
        }
        MainController.UnRegisterEscape(this);
        gameObject.SetActive(false);
        gameObject.SetActive(false);
        // pumpTimer is visible only while the window is closed.
        pumpTimer.SetActive(true);
    }
    public void EscapeHandler() {
        Close();
    }


}
