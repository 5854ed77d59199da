/*
 * Builds the ranks screen. It clears the grid, creates one RankCard per rank, fills the header
 * with the current rank's sprite, name, experience and fill bar, and then scrolls the grid to the
 * current rank's row. Init registers for escape and stores the caller's close callback; Close
 * unregisters and invokes that callback. isOpen records which of the two ran last.
 */
using UnityEngine;
using UnityEngine.UI;

public class RanksWindow : MonoBehaviour, IEscapeHandler {
    public RectTransform content;
    public RankCard prefRankCarg;
    private System.Action OnClose;
    public Image currentRankImage;
    public Text expLabel;
    public Text rankNameLabel;
    public Image expFiller;
    public GameObject chest;
    public bool isOpen;

    public void Init(System.Action callback) {
        MainController.RegisterEscape(this);
        OnClose = callback;
        isOpen = true;
        // Destroy only takes effect at the end of the frame, so childCount stays fixed while this
        // loop runs and every old card is removed.
        for (int i = 0; i < content.transform.childCount; i++) {
            Destroy(content.GetChild(i).gameObject);
        }
        for (int i = 0; i < DataManager.Ranks.Count; i++) {
            RankCard card = Instantiate(prefRankCarg, content);
            card.Init(i);
        }

        int currentRank = DataManager.User.CurrentRank;
        currentRankImage.sprite = MainResources.GetRankSprite(currentRank);
        rankNameLabel.text = UnityTools.Localization.LanguageManager.Get("$" + DataManager.Ranks[currentRank].Name);
        // The denominator is the experience required by the next rank's stats, not by the current
        // rank's.
        expLabel.text = string.Format("{0} / {1} XP",
                                    DataManager.User.Exp,
                                    DataManager.GetNextRankStats(currentRank).RequiredExp);
        // Clamped so that a percentage outside 0..1 cannot overfill or underfill the bar.
        expFiller.fillAmount = Mathf.Clamp01(DataManager.User.GetExpirienceInPercents());
        chest.SetActive(DataManager.User.CheckRankHaveNotOpenedChest());

        int columnsCount = content.GetComponent<GridLayoutGroup>().constraintCount;
        float cardHeight = content.GetComponent<GridLayoutGroup>().cellSize.y;
        float yGap = content.GetComponent<GridLayoutGroup>().spacing.y;

        // Scrolls so the current rank's row is in view. Example: rank 7 with a constraint of 3
        // gives row 7 / 3 = 2, so y = 2 * (cell height + spacing).
        if (currentRank < DataManager.Ranks.Count) {
            int rankRow = currentRank / columnsCount;
            float x = content.anchoredPosition.x;
            float y = cardHeight * rankRow + yGap * rankRow;
            content.anchoredPosition = new Vector2(x, y);
        }

        gameObject.SetActive(true);
    }

    public void Close() {
        isOpen = false;
        MainController.UnRegisterEscape(this);
        // OnClose is set only in Init, so Close expects Init to have run first.
        OnClose.Invoke();
        gameObject.SetActive(false);
    }

    #region IEscapeHandler
    public void EscapeHandler() {
        Close();
    }
    #endregion
}
