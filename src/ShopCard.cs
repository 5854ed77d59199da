/*
 * Fills one shop card from values passed to Build: icon, levels, price, stat indicator bars,
 * selection mark and an availability dim, plus the weapon's upgrade progress read from user
 * inventory and weapon data. RefreshUpgradeInfo prepares an upgrade message that the next Build
 * shows once and then clears, so RefreshUpgradeInfo is expected to run before Build.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class ShopCard : MonoBehaviour
{
    public int CurrentId;
    public int Group;
    public Image Bg;
    public Image Icon;
    public Image UpArrow;
    public GameObject NotAllow;
    public GameObject PriceContainer;
    public Text Price;
    
    public int Cost;
    public Image[] Indicators;
    public GameObject Selected;
    public Sprite BuyPrice;
    public Sprite UpPrice;
    public Text Title;
    public Text CurrentLevel;
    public Text NextLevel;
    public bool CanSelected;

    
    // weapon upgrades stats
    public Image progressFiller;
    public Text progressLevelLabel;
    
    public bool isUpgraded;
    public GameObject upgradeMessage;
    public Text upgradeMessageLabel;
    public string upgradeTextMessage;

    /// <summary>
    /// Stored by Build so RefreshUpgradeInfo can compare them later.
    /// </summary>
    private int weaponStatsLevel;
    private int weaponStatsMaxLevel;

    public void Build(int currId, int group, int currentLevel, int nextLevel, float[] parameters, int price,
        bool selected, bool canBuy, bool canSelect, Sprite sprite, string[] message)
    {
        Icon.sprite = sprite;
        CurrentId = currId;
        Group = group;
        Cost = price;
        CurrentLevel.text = currentLevel.ToString();
        NextLevel.text = nextLevel.ToString();
        CanSelected = canSelect;
        
        Price.text = Cost.ToString();
        PriceContainer.SetActive(price > 0);
        UpArrow.gameObject.SetActive(canSelect);
        
        // The price button only catches clicks when the item can be bought.
        PriceContainer.GetComponent<Image>().raycastTarget = canBuy;
        // The card is dimmed only when it can be neither bought nor selected.
        Bg.color = canBuy || canSelect ? new Color(0f, 0f, 0f, 0f) : new Color(0f, 0f, 0f, 0.4f);
        NotAllow.SetActive(!(canSelect || canBuy));
        // parameters needs at least as many entries as there are indicators.
        for (var i = 0; i < Indicators.Length; i++)
        {
            Indicators[i].fillAmount = parameters[i];
        }
        Selected.SetActive(selected);
        
        
        // sets stats for weapons
        weaponStatsLevel = DataManager.User.WeaponsInventory[CurrentId];
        weaponStatsMaxLevel = DataManager.GameWeapons[CurrentId].UpgradesCount - 1;
        progressLevelLabel.text = $"{currentLevel} lvl";
        // Cast before dividing: level 2 with UpgradesCount 5 gives 2 / 4 = 0.5.
        progressFiller.fillAmount = (float)weaponStatsLevel / weaponStatsMaxLevel;


        if (message != null)
        {
            // message needs two entries: a prefix and a localization key.
            upgradeTextMessage = message[0] + " " + UnityTools.Localization.LanguageManager.Get(message[1]);
        }
        else
        {
            upgradeTextMessage = string.Empty;
        }
        
        // Shows the message only if RefreshUpgradeInfo flagged it since the last Build; clearing
        // the flag hides it on the next rebuild.
        upgradeMessage.SetActive(isUpgraded);
        isUpgraded = false;
    }

    public void RefreshUpgradeInfo()
    {
        // Uses the levels from the last Build; at max level nothing is flagged.
        if (weaponStatsLevel == weaponStatsMaxLevel)
        {
            isUpgraded = false;
            return;
        }
        
        upgradeMessageLabel.text = upgradeTextMessage;
        isUpgraded = true;
        upgradeMessage.SetActive(false);
    }
}
