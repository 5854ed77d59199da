/*
 * Fills the statistics panel with the current user's counters, rank sprite, experience progress
 * and nickname, all read from DataManager, and reports nickname edits through a stored callback.
 * Init saves the callback and then fills the fields, and UpdateStat can be called again later to
 * refresh them. EditNick depends on Init having run first, because it invokes the saved callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StatTable : MonoBehaviour {
    public Text KillStat;
    public Text WinStat;
    public Text MaxKillStat;
    public Text WorldStat;
    public Text PercStat;
    public Text FavStat;
    public Text Exp;
    public Image Rank;
    public Image RankFiller;
    public Image RankAttention;
    public InputField Nick;
    private UnityAction<string> _nickEditCallback;

    /// <summary>
    /// The callback receives the nickname after every edit.
    /// </summary>
    public void Init(UnityAction<string> nickEditCallback) {
        _nickEditCallback = nickEditCallback;

        UpdateStat();
    }

    public void UpdateStat() {
        int currentRank = DataManager.User.CurrentRank;
        KillStat.text = DataManager.User.KillStat.ToString();
        WinStat.text = DataManager.User.WinStat.ToString();
        MaxKillStat.text = DataManager.User.MaxKillStat.ToString();
        WorldStat.text = DataManager.User.WorldStat.ToString();
        PercStat.text = DataManager.User.PercStat + " %";
        // FavWeaponStat is used as a key into GameWeapons, so it must name an existing weapon.
        FavStat.text = DataManager.GameWeapons[DataManager.User.FavWeaponStat].Name;
        Rank.sprite = MainResources.GetRankSprite(DataManager.User.CurrentRank);
        Nick.text = DataManager.User.DisplayName;
        // Pairs current experience with the next rank's required amount, for example "120 / 300
        // XP".
        Exp.text = string.Format("{0} / {1} XP",
                                DataManager.User.Exp,
                                DataManager.GetNextRankStats(currentRank).RequiredExp);
        // Clamp01 keeps the filler between empty and full even when the percentage falls outside 0
        // to 1.
        RankFiller.fillAmount = Mathf.Clamp01(DataManager.User.GetExpirienceInPercents());
    }

    /// <summary>
    /// An emptied nickname is replaced by a random generated name of 5 to 8 characters before being
    /// reported.
    /// </summary>
    public void EditNick(string val) {
        if (Nick.text.Length <= 0) {
            Nick.text = NameGen.Generate(Random.Range(5, 9));
        }
        _nickEditCallback.Invoke(Nick.text);
    }

    public void ShowEditNick() {
        Nick.ActivateInputField();
    }

    public void OpenRanksList() {

    }
}
