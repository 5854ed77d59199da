/*
 * Sets up one rank tile from the rank table and the user's progress. A rank counts as reached when
 * its index is below the length of User.Ranks. Bonus ranks, which reward a weapon or a skin, show
 * a chest; other ranks show the gold reward panel, tinted and badged by reached and current state.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankCard : MonoBehaviour {
    public Image rankImage;
    public Text rewardLabel;
    public Color ReachedRankColor;
    public Color ClosedRankColor;
    public GameObject closeChestImage;
    public GameObject openChestImage;
    public GameObject rewardPanel;
    public GameObject openCoinImage;
    public void Init(int rankId) {
        RankClass rank = DataManager.Ranks[rankId];
        bool isReached = rankId < DataManager.User.Ranks.Length;
        bool isBonus = rank.WeaponIdReward >= 0 || rank.SkinReward >= 0;
        bool isCurrent = rankId == DataManager.User.CurrentRank;

        rankImage.sprite = MainResources.GetRankSprite(rankId);
        rewardLabel.text = rank.GoldReward.ToString();
        rankImage.color = (isReached) ? ReachedRankColor : ClosedRankColor;

        rewardPanel.SetActive(!isBonus);
        closeChestImage.SetActive(isBonus);
        if (rankId < DataManager.User.Ranks.Length) {
            // A reached bonus rank shows the open chest only while its User.Ranks flag is false,
            // and an unreached rank goes to the else branch and always shows it.
            openChestImage.SetActive(isBonus && !DataManager.User.Ranks[rankId]);
        }
        else {
            openChestImage.SetActive(true);
        }

        // A non-bonus rank that needs zero experience ends with the gold panel hidden, even though
        // it was switched on above.
        if (!isBonus && rank.RequiredExp == 0) {
            rewardPanel.SetActive(false);
        }
        
        openCoinImage.SetActive(!isReached || isCurrent);
    }
}
