using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Messages and queries made at run time from plain UI objects. Show makes "Alert" with a Text,
/// removed after its seconds. Query makes "AlertQuery" with the Texts "Title" and "Text" and a
/// child "Button0", "Button1" (a Button with a Text label, "$yes" then "$no") per action; a press
/// runs that action and closes the query. A query with one action gets a "$no" button that only
/// closes it.
/// </summary>
public static class AlertManager {

    public static void Show(string text, float seconds) {
        Debug.Log("Alert: " + text);
        GameObject g = new GameObject("Alert", typeof(Text));
        g.GetComponent<Text>().text = text;
        Object.Destroy(g, seconds);
    }

    public static void Query(string title, string text, params UnityAction[] buttons) {
        Debug.Log("Query: " + title + " / " + text);
        GameObject query = new GameObject("AlertQuery");
        AddText(query, "Title", title);
        AddText(query, "Text", text);
        for (int i = 0; i < buttons.Length; i++) {
            AddButton(query, i, i == 0 ? "$yes" : "$no", buttons[i]);
        }
        if (buttons.Length == 1)
            AddButton(query, 1, "$no", null);
    }

    private static GameObject AddText(GameObject parent, string name, string text) {
        GameObject g = new GameObject(name, typeof(Text));
        g.transform.SetParent(parent.transform);
        g.GetComponent<Text>().text = text;
        return g;
    }

    private static void AddButton(GameObject query, int index, string label, UnityAction action) {
        GameObject g = AddText(query, "Button" + index, UnityTools.Localization.LanguageManager.Get(label));
        g.AddComponent<Button>().onClick.AddListener(() => {
            // The query closes before the action, so an action may open another query.
            Object.Destroy(query);
            if (action != null) action();
        });
    }
}
