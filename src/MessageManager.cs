/*
 * Shows an in-game message at most once per message id. Show compares Message.Id with the last
 * shown id kept in PlayerPrefs, saves the new id before opening the panel, then downloads the
 * image. A click opens the message link and hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessageManager : MonoBehaviour
{
    public Image Bg;
    public Sprite DefaultBg;
    private int _lastShowMsgId;
    public GameObject LoadBar;

    public InGameMessage Message;

    public void Show()
    {
        _lastShowMsgId = PlayerPrefs.GetInt("lastMessageId", 0);
        if (Message == null || Message.Id <= _lastShowMsgId) return;
        Bg.sprite = DefaultBg;
        // The background stays transparent with the default sprite, and the load bar stays
        // visible, until LoadImage swaps in the downloaded texture.
        Bg.color = new Color(0, 0, 0, 0);
        LoadBar.SetActive(true);
        gameObject.SetActive(true);
        _lastShowMsgId = Message.Id;
        PlayerPrefs.SetInt("lastMessageId", _lastShowMsgId);
        StartCoroutine(LoadImage(Message.ImgUrl));
    }

    public void MessageClick()
    {
        Application.OpenURL(Message.Link);
        gameObject.SetActive(false);
    }

    private IEnumerator LoadImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        Bg.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height),
            new Vector2(0.5f, 0.5f));
        Bg.color = new Color(1, 1, 1, 1);
        LoadBar.SetActive(false);
        www.Dispose();
    }
}
