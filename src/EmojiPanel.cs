using UnityEngine;

/// <summary>
/// Emoji picker in battle: contentBox holds one button per emoji, each sending its index through
/// ClickEmoji; Emojis are the sprites shown over the players for EmojiTimeout seconds.
/// </summary>
public class EmojiPanel : MonoBehaviour {
    public RectTransform contentBox;
    public Sprite[] Emojis;
    public float EmojiTimeout = 3f;

    public Sprite GetSprite(int emoji) {
        return Emojis[emoji];
    }

    public void ShowPanel(bool show) {
        contentBox.gameObject.SetActive(show);
    }

    /// <summary>
    /// The picker closes once an emoji is sent.
    /// </summary>
    public void ClickEmoji(int index) {
        BattleController.SendUserEmoji(index);
        ShowPanel(false);
    }
}
