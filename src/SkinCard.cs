/*
 * One card in the skin shop. Init reads the skin's settings and fills in the preview, price and
 * localized description. It hides the price for owned skins and hides the whole card for skins not
 * displayed in the shop. Buying is handed back to the owning SkinsShop, and the info button only
 * fires the card's Swap animation trigger.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SkinCard : MonoBehaviour {
    private const string animationEventSwap = "Swap";
    public int SkinId;
    public Image SkinCardImage;
    public Image LHand;
    public Image RHand;
    public Image Body;
    public Image Hat;
    public Text Name;
    public Text Price;
    public Text Description;
    public GameObject PriceContainer;
    public Animator animator;
    private int DefaultTeam;
    private SkinClass skinSettings;
    private SkinsShop skinsShop;


    public void Init(int skinId, SkinsShop shop) {
        skinsShop = shop;
        skinSettings = DataManager.GetSkinSettings(skinId);
        // SkinId is taken from the loaded settings, and SkinsShop later finds and removes this
        // card by that value.
        SkinId = skinSettings.Id;
        SkinCardImage.sprite = MainResources.GetSkinPreview(SkinId);
        Price.text = skinSettings.GoldPrice.ToString();
        Description.text = UnityTools.Localization.LanguageManager.Get("$info" + skinSettings.Name);
        if (DataManager.User.Skins.Contains(skinId)) {
            PriceContainer.SetActive(false);
        }
        gameObject.name = "Card_" + skinId;

        if (!skinSettings.IsDisplayedInShop) {
            gameObject.SetActive(false);
        }
    }

    public void ClickBuy() {
        skinsShop.TryToBuySkin(skinSettings.Id);
    }

    public void ClickInfo() {
        animator.SetTrigger(animationEventSwap);
    }
}
