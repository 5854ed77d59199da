/*
 * Drives an on-screen UI cursor. On mobile the object deactivates itself; with pc control it
 * follows the mouse, otherwise the Horizontal and Vertical axes move it and releasing a joystick
 * button clicks the UI element under it. Its parent is moved to the end of its siblings every
 * frame so it draws above them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CursorInputModule : MonoBehaviour
{
    private bool isActive = true;

    private bool isPcControl;
    private RectTransform rect;

    public RectTransform parentRect;
    public AudioClip shoot;

    private float cursorSpeed = 4f;

    void Start()
    {
        if (GameConfig.playerControlType == PlayerControllerType.mobile)
        {
            gameObject.SetActive(false);
        }

        isPcControl = GameConfig.playerControlType == PlayerControllerType.pc;

        rect = GetComponent<RectTransform>();
        // Stops the EventSystem from also turning the same axes into UI navigation moves.
        EventSystem.current.sendNavigationEvents = false;
    }

    void Update()
    {
        if (!isActive)
        {
            return;
        }

        if (!isPcControl)
        {
            MoveCursor();
            Click();
            return;
        }

        FollowToMouse();
    }

    void LateUpdate()
    {
        parentRect.SetAsLastSibling();
    }

    private void MoveCursor()
    {
        var moveX = Input.GetAxis("Horizontal");
        var moveY = Input.GetAxis("Vertical");
        var input = new Vector2(moveX, moveY);
        // Moves by axis value times 4 each frame, not scaled by frame time.
        transform.Translate(new Vector3(input.x, input.y) * cursorSpeed);

        // Keeps the cursor inside the parent: with width 800, x of 805 becomes 800 and -3 becomes
        // 0.
        var x = Mathf.Clamp(rect.anchoredPosition.x, 0, parentRect.rect.width);
        var y = Mathf.Clamp(rect.anchoredPosition.y, 0, parentRect.rect.height);

        var pos = new Vector2(x, y);

        rect.anchoredPosition = pos;
    }

    private void FollowToMouse()
    {
        rect.position = Input.mousePosition;
    }

    private void Click()
    {
        if (!Input.GetKeyUp(KeyCode.JoystickButton1))
        {
            return;
        }


        // Uses -1, Unity's id for the left mouse button, so handlers see a left click.
        var pointer = new PointerEventData(EventSystem.current)
        {
            pointerId = -1
        };

        pointer.position = rect.position;

        var results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, results);

        if (results.Count < 1)
        {
            return;
        }

        // Only the first raycast hit is tried; if neither it nor a parent handles clicks, nothing
        // happens and no sound plays.
        var btn = results[0].gameObject.GetComponent<IPointerClickHandler>();
        if (btn == null)
        {
            btn = results[0].gameObject.GetComponentInParent(typeof (IPointerClickHandler)) as IPointerClickHandler;
        }

        if (btn == null)
        {
            return;
        }

        btn.OnPointerClick(pointer);
        AudioManager.PlayClip(shoot);
    }
}
