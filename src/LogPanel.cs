using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle event feed: each event adds a line (a Text child) that is removed after ShowTime
/// seconds.
/// </summary>
public class LogPanel : MonoBehaviour {
    [Header("Settings")]
    public float ShowTime = 4.0f;

    public void AddLogPickUpItem(string text, string item, bool isMedpack) {
        AddLine(text + " " + item);
    }

    public void AddLogKillEvent(BattlePlayer killer, BattlePlayer victim) {
        AddLine(killer.Nick + " > " + victim.Nick);
    }

    public void AddLogUpgradeWeapon(string parametr, string value) {
        AddLine(parametr + " " + value);
    }

    public void AddLogBuyWeapon(string text, string weapon) {
        AddLine(text + " " + weapon);
    }

    private void AddLine(string line) {
        GameObject g = new GameObject("Log", typeof(Text));
        g.transform.SetParent(transform);
        g.GetComponent<Text>().text = line;
        Debug.Log(line);
        Destroy(g, ShowTime);
    }
}
