/*
 * Runs the gold shop panel. Init collects the GoldShopCard children of Content that suit the
 * running platform, subscribes each to UpdateUserGold, numbers them by list position and starts
 * InAppShop with every non-ad card before calling back; after that, SetPrices can fill in store
 * prices. ClickBuy fires a card's OnAction. When a card reports a new gold total, UpdateUserGold
 * stores it on DataManager.User, refreshes the labels and runs the callback saved by
 * OpenWithCallback or SelectNecessaryGoldCard. The panel registers with MainController for escape
 * handling when enabled and unregisters in Close.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Purchasing;


public class GoldShop : MonoBehaviour, IEscapeHandler
{
    private string BuyButtonTextLoading = "LOADING";
    [HideInInspector]
    public List<GoldShopCard> goldShopCards;
    public Transform Content;
    public Text BuyButtonText;
    public Text UserGoldText;
    [HideInInspector]
    public int SelectedCard = -1;
    private float defaultCardScale = 1f;
    private float selectedCardScale = 1.3f;
    private float defaultContentScale = 1.2f;
    private float selectedContentScale = 1.56f;
    private float lerpSpeed = 5;
    Vector2 defaultCardSize;

    private Action updateGoldCallback;

    void OnEnable()
    {
        MainController.RegisterEscape(this);
        UserGoldText.text = DataManager.NumberFormatter(DataManager.User.Money);
    }

    public void Init(Action callback)
    {
        var platform = Application.platform;
        goldShopCards = new List<GoldShopCard>();
        foreach (Transform childTransform in Content)
        {
            if (childTransform.GetComponent<GoldShopCard>())
            {
                var goldShopCard = childTransform.GetComponent<GoldShopCard>();
                // Cards not flagged for the running mobile platform are hidden and skipped; on any
                // other platform every card is kept.
                if (platform == RuntimePlatform.Android && !goldShopCard.isAndroid)
                {
                    goldShopCard.gameObject.SetActive(false);
                    continue;
                }
                if (platform == RuntimePlatform.IPhonePlayer && !goldShopCard.isIOS)
                {
                    goldShopCard.gameObject.SetActive(false);
                    continue;
                }
                goldShopCard.OnUserGoldUpdate += UpdateUserGold;

                goldShopCards.Add(goldShopCard);
                // IndexOf right after Add returns the card's list position, so Index matches the
                // slot that ClickBuy uses.
                goldShopCard.Init(goldShopCards.IndexOf(goldShopCard));
            }
        }

        if (goldShopCards[0] != null)
        {
            defaultCardSize = goldShopCards[0].rectTransform.sizeDelta;
        }

        if (!InAppShop.IsInitialized())
        {
            var productList = new List<InAppProduct>();
            // Product ids count from 1 over non-ad cards only, so with cards [ad, A, B] the
            // products get ids 1 and 2 while the cards hold indices 0, 1 and 2.
            var id = 1;
            for (var i = 0; i < goldShopCards.Count; i++)
            {
                if (goldShopCards[i].isWatchAds) continue;
                var product = new InAppProduct()
                {
                    Allowed = true,
                    Code = goldShopCards[i].googleKey,
                    ProdType = goldShopCards[i].productType,
                    Id = id++,
                    Requires = new InAppItem[0]
                };
                productList.Add(product);
            }

            var items = productList.ToArray();

            InAppShop.InitShop(items, callback);
        }
        else
        {
            // The store keeps the products from its earlier initialization, so only the callback
            // runs.
            callback();
        }
    }


    public void SetPrices()
    {
        foreach (var gold in goldShopCards)
        {
            if (gold.isWatchAds) continue;
            var data = InAppShop.GetProductInfo(gold.googleKey);
            if (data != null)
                gold.SetPurchaseInfo(data);
        }
    }

    /// <summary>
    /// returns product metadata of shop product by Google ID
    /// </summary>
    /// <param name="key">google ID</param>
    /// <returns></returns>
    public ProductMetadata GetProductData(string key)
    {
        return InAppShop.GetProductInfo(key);
    }


    public void SelectNecessaryGoldCard(int gold, Action callback)
    {
        updateGoldCallback = callback;

        // Buys the smallest card whose Reward strictly exceeds gold: with rewards 100, 500 and
        // 1000, a gold value of 500 picks 1000. If no card exceeds it, nothing is bought, but the
        // callback stays stored.
        var cards = goldShopCards.OrderBy(f => f.Reward).ToArray();
        for (int i = 0; i < cards.Length; i++)
        {
            if (cards[i].Reward > gold)
            {
                ClickBuy(cards[i].Index);
                break;
            }
        }

    }

    public int GetCardIndexByKey(string key)
    {
        // Find returns null for an unknown key, so reading Index then throws
        // NullReferenceException.
        return goldShopCards.Find(f => f.googleKey == key).Index;
    }


    public void OpenWithCallback(Action callback)
    {
        updateGoldCallback = callback;
        gameObject.SetActive(true);
    }

    public void SelectGoldCard(int index)
    {
        SelectedCard = index;
    }


    public void ClickBuy(int CardId)
    {
        if (CardId < 0) return;
        goldShopCards[CardId].OnAction.Invoke();
    }


    public void UpdateUserGold(int value)
    {
        var mc = FindObjectOfType<MainController>();

        // value is the total from the server reply, so it replaces Money rather than being added
        // to it.
        DataManager.User.Money = value;
        UserGoldText.text = DataManager.NumberFormatter(DataManager.User.Money);

        if (mc != null)
        {
            mc.UpdateUserGoldUI();
        }
        ReturnCallback();
    }

    public void Close()
    {
        // The callback runs on close too, so a caller waiting on it hears back even when nothing
        // was bought.
        ReturnCallback();
        MainController.UnRegisterEscape(this);
        gameObject.SetActive(false);
    }

    public void EscapeHandler()
    {
        Close();
    }

    /// <summary>
    /// Invoke gold update callback
    /// </summary>
    public void ReturnCallback()
    {
        if (updateGoldCallback != null)
        {
            updateGoldCallback();
        }
    }
}
