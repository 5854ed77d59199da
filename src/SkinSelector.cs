/*
 * Carousel for choosing a skin. Open rebuilds one SkinView per sprite under Root, starts the snap
 * scroll and tracks the page it lands on. SelectSkin then passes that index to the caller's
 * callback. The selection and the callback are static, so every instance shares them. Each frame,
 * items shrink with their distance from the viewport's position.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class SkinSelector : MonoBehaviour, IEscapeHandler {
    private static int _selected;
    private static UnityAction<int> _cb;

    public EventsObject alertTriangle;
    public ScrollSnap Scroll;
    public Transform Prefab;
    public SkinView[] SkinImages;
    public Transform Root;
    public RectTransform Viewport;
    public float Dec;

    /// <summary>
    /// Subscribes to page changes on each open; SelectSkin and Escape unsubscribe.
    /// </summary>
    public void Open(Sprite[] skins, int selected, UnityAction<int> cb) {
        MainController.RegisterEscape(this);
        _cb = cb;
        _selected = selected;
        Scroll.onPageChange += OnChangeSkin;
        // Views left from the previous opening are destroyed before the array is replaced with
        // fresh instances.
        foreach (var skinImage in SkinImages) Destroy(skinImage.gameObject);
        SkinImages = new SkinView[skins.Length];
        for (int i = 0; i < skins.Length; i++) {
            var t = Instantiate(Prefab, Root);
            t.localScale = Vector3.one;
            SkinView sv = t.GetComponent<SkinView>();
            sv.Img.sprite = skins[i];
            SkinImages[i] = sv;
        }
        Scroll.Init();
        gameObject.SetActive(true);
    }

    public void OnChangeSkin(int val) {
        _selected = val;
    }

    public void SelectSkin() {
        Scroll.onPageChange -= OnChangeSkin;
        _cb.Invoke(_selected);
        Exit();
    }

    private void LateUpdate() {
        float maxDistance = Screen.width / 2f;
        for (int i = 0; i < SkinImages.Length; i++) {
            Transform selItem = SkinImages[i].Bg.transform;
            float distance = Vector2.Distance(Viewport.position, selItem.position);
            // Scale is 1 / (Dec + distance / half the screen width). Example: with Dec 1, an item
            // half a screen width away gets 1 / 2 = 0.5, and one at the viewport's position gets
            // 1.
            Vector3 newScale = Vector3.one / (Dec + distance / maxDistance);
            selItem.localScale = newScale;
        }
    }

    private void Exit() {
        MainController.UnRegisterEscape(this);
        gameObject.SetActive(false);
    }

    #region IEscapeHandler
    public void EscapeHandler() {
        Scroll.onPageChange -= OnChangeSkin;
        Exit();
    }
    #endregion
}
