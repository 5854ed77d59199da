/*
 * Shows the reward for the player's current rank: its name, icon and gold. When the rank grants a
 * weapon or skin, a chest must be opened before the OK button appears. OK hides the window, runs
 * the caller's callback and, for ranks listed in RateRanks, opens the rate-us window, with Escape
 * routed here through MainController's handler list while the window is open.
 */
using System.Collections.Generic;
using UnityTools.Localization;
using UnityEngine;
using UnityEngine.UI;
public class NextRankWindow : MonoBehaviour, IEscapeHandler
{
    public Text RankName;
    public Image RankHolderImage;
    public Image RankImage;
    public Image WeaponImage;
    public Text GoldReward;
    public Image Chest;
    public Image OkButton;

    public Image SkinHolder;
    public Image SkinImage;
    public GameObject RateUsWindow;

    private System.Action OnClickOk;
    /// <summary>
    /// Set by Init; a weapon reward wins over a skin reward when a rank has both.
    /// </summary>
    bool isWeapon = true;

    /// <summary>
    /// Ranks after which the rate-us window opens; checked after the callback runs, so the rank
    /// current at that moment is used.
    /// </summary>
    public List<int> RateRanks = new List<int>() { 2, 6, 10 };

    public void Init(System.Action callback)
    {
        OnClickOk = callback;
        MainController.RegisterEscape(this);
        int rank = DataManager.User.CurrentRank;
        // A negative reward id means no reward of that kind.
        bool needToOpenChest = DataManager.Ranks[rank].WeaponIdReward >= 0 || DataManager.Ranks[rank].SkinReward >= 0;
        RankClass ranksClass = DataManager.Ranks[rank];

        RankName.text = LanguageManager.Get("$" + DataManager.Ranks[rank].Name);
        
        Chest.gameObject.SetActive(needToOpenChest);
        WeaponImage.gameObject.SetActive(false);
        SkinHolder.gameObject.SetActive(false);
        // Without a chest, OK and the rank holder show at once; with one, OK appears only in
        // OpenChest.
        OkButton.gameObject.SetActive(!needToOpenChest);
        RankHolderImage.gameObject.SetActive(!needToOpenChest);
        RankImage.sprite = MainResources.GetRankSprite(rank);

        if (DataManager.Ranks[rank].WeaponIdReward >= 0)
        {
            WeaponImage.sprite = MainResources.GetGoldShopWeaponsSprite(DataManager.Ranks[rank].WeaponIdReward);
            isWeapon = true;
        }
        else if (DataManager.Ranks[rank].SkinReward >= 0)
        {
            SkinImage.sprite = MainResources.GetSkinPreview(DataManager.Ranks[rank].SkinReward);
            isWeapon = false;
        }

        GoldReward.text = DataManager.NumberFormatter(ranksClass.GoldReward);

        gameObject.SetActive(true);
    }
    /// <summary>
    /// Reveals the weapon or skin chosen in Init and enables OK.
    /// </summary>
    public void OpenChest()
    {
        Chest.gameObject.SetActive(false);
        if (isWeapon)
        {
            WeaponImage.gameObject.SetActive(true);
        }
        else
        {
            SkinHolder.gameObject.SetActive(true);
        }
        OkButton.gameObject.SetActive(true);
    }
    public void ClickOk()
    {
        // The window unregisters and hides before the callback, because the callback can open
        // this window again for the next rank.
        MainController.UnRegisterEscape(this);
        gameObject.SetActive(false);
        OnClickOk();

        if (RateRanks.Contains(DataManager.User.CurrentRank))
        {
            RateUsWindow.SetActive(true);
        }

    }

    public void EscapeHandler()
    {
        // Like the OK button, Escape closes only once the chest is opened.
        if (OkButton.gameObject.activeSelf)
            ClickOk();
    }
}
