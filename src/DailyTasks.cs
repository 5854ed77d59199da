using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Daily tasks window on the menu: one TaskCard (a copy of Prefab under Root) per task of the
/// user, filled each time the window opens.
/// </summary>
public class DailyTasks : MonoBehaviour {
    public TaskCard Prefab;
    public Transform Root;

    private readonly List<TaskCard> _cards = new List<TaskCard>();

    void OnEnable() {
        // The menu may enable the window before the user record has arrived.
        if (DataManager.User == null) return;
        UpdateCards();
    }

    /// <summary>
    /// Payload: one byte, the task index. The server takes the reward of a finished task or
    /// replaces an unfinished one for TaskRefreshPrice, and replies with the tasks and the gold.
    /// </summary>
    public void TakeOrRefreshTask(int index) {
        SWGateway.Main.Send(1, 2, new byte[] { (byte)index }, bb => {
            DataManager.User.RefreshUserTasks(bb);
            UpdateCards();
            MainController.instance.UpdateUserGoldUI();
        });
    }

    private void UpdateCards() {
        var tasks = DataManager.User.Tasks;
        for (int i = 0; i < tasks.Length; i++) {
            if (i >= _cards.Count) {
                var card = Instantiate(Prefab, Root);
                card.gameObject.SetActive(true);
                _cards.Add(card);
            }
            _cards[i].Init(i, this, tasks[i]);
        }
    }
}
