/*
 * Fills the update prompt each time it is enabled. A hard update shows only the update button, a
 * soft update also shows the later button, and both button captions are localized on every enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateForm : MonoBehaviour {
    public Text formMessage;
    public GameObject btnUpdate;
    public GameObject btnLater;
    private void OnEnable() {
        if (GameConfig.VersionUpdateState == UpdateTypes.Hard) {
            formMessage.text = UnityTools.Localization.LanguageManager.Get("$hardupdate");
            btnUpdate.SetActive(true);
            btnLater.SetActive(false);
        } else if (GameConfig.VersionUpdateState == UpdateTypes.Soft) {
            formMessage.text = UnityTools.Localization.LanguageManager.Get("$softupdate");
            btnUpdate.SetActive(true);
            btnLater.SetActive(true);
        }
        // Passing true finds the caption even while the later button is inactive.
        btnLater.GetComponentInChildren<Text>(true).text = UnityTools.Localization.LanguageManager.Get("$btnlater");
        btnUpdate.GetComponentInChildren<Text>().text = UnityTools.Localization.LanguageManager.Get("$btnupdate");
    }
}
