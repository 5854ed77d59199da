/*
 * A daily-task card and the task data behind it. TaskClass is filled from a key/value dictionary.
 * TaskCard shows the task's localized text, reward and progress, and switches to a take-reward
 * button once the task is finished. Take-or-refresh clicks go back to DailyTasks by the card's
 * index, accepted at most once every three seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskCard : MonoBehaviour {
    private const string namePrefix = "$Task_";
    private const string swapEvent = "Swap";
    public Text TaskDescriptionText;
    public Text RewardValueText;
    public Text BackPriceValueText;
    public Text ProgressText;
    public Image ProgressFiller;
    public GameObject TakeRewardButton;
    public GameObject CloseTaskButton;
    public GameObject BackPriceContainer;
    private int index;
    private TaskClass task;
    private DailyTasks dailyTasks;
    private DateTime lastClickTime;
    private Animator animator;

    public void Init(int _index, DailyTasks _dailyTasks, TaskClass _task) {
        index = _index;
        dailyTasks = _dailyTasks;
        task = _task;
        animator = GetComponent<Animator>();
        TaskDescriptionText.text = UnityTools.Localization.LanguageManager.Get(namePrefix + task.id, task.target.ToString());
        RewardValueText.text = task.reward.ToString();
        BackPriceValueText.text = DataManager.Settings["TaskRefreshPrice"].ToString();
        // The refresh price is shown only while the user's last task upgrade time lies in the
        // future.
        BackPriceContainer.SetActive(DataManager.User.LastTaskUpgradeTime > DateTime.Now);
        if (task.isFinished) {
            ProgressText.text = UnityTools.Localization.LanguageManager.Get("$complete");
            ProgressFiller.fillAmount = 1f;
            TakeRewardButton.SetActive(true);
            CloseTaskButton.SetActive(false);
        } else {
            ProgressText.text = string.Format("{0}/{1}", task.currentResult, task.target);
            // Example: 3 of 10 done fills 0.3. The cast to float avoids integer division, which
            // would give 0.
            ProgressFiller.fillAmount = (float)task.currentResult / task.target;
            TakeRewardButton.SetActive(false);
            CloseTaskButton.SetActive(true);
        }
    }

    public void ClickTakeOrRefresh() {
        // lastClickTime holds the earliest moment the next click is accepted, so taps within three
        // seconds are ignored. Its default value lets the first click through.
        if (DateTime.Now > lastClickTime) {
            dailyTasks.TakeOrRefreshTask(index);
            lastClickTime = DateTime.Now.AddSeconds(3);
        }
    }

    public void ClickRequestNewTask() {
        animator.SetTrigger(swapEvent);
    }
}

public class TaskClass {
    public int id;
    public bool isFinished;
    public bool isLooked;
    public int currentResult;
    public int target;
    public int reward;

    public TaskClass(Dictionary<string, object> data) {
        UpdateTask(data);
    }

    public void UpdateTask(Dictionary<string, object> data) {
        // Every key must exist in data, because the dictionary indexer throws on a missing key,
        // and each value must convert to its field's type.
        id = System.Convert.ToInt32(data["id"]);
        isFinished = System.Convert.ToBoolean(data["isFinished"]);
        isLooked = System.Convert.ToBoolean(data["isLooked"]);
        currentResult = System.Convert.ToInt32(data["currentResult"]);
        target = System.Convert.ToInt32(data["target"]);
        reward = System.Convert.ToInt32(data["reward"]);
    }
}
