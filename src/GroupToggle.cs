using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Toggles of which one is on. SelectToggle only shows the choice; ClickToggle (the toggles'
/// click) also reports it through OnChange.
/// </summary>
public class GroupToggle : MonoBehaviour {
    public Toggle[] Toggles;
    public UnityAction<int> OnChange;

    public void SelectToggle(int index) {
        for (int i = 0; i < Toggles.Length; i++) {
            Toggles[i].isOn = i == index;
        }
    }

    public void ClickToggle(int index) {
        SelectToggle(index);
        if (OnChange != null) OnChange(index);
    }
}
