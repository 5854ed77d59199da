/*
 * Turns keyboard and mouse or gamepad input into move and look vectors for the local player, and
 * also takes direction and fire callbacks with names such as OnChangeMove. Awake picks one input
 * method by GameConfig.playerControlType and passes it to SetInputListner, and Update calls
 * inputSettings.listner each frame once the local player has entered and the shop is closed.
 * Movement and aiming end in setters that store vectors on the static instance, then run the local
 * player's Prediction and BattleController.SendAxis. Fire changes go through OnChangeFire(bool),
 * which keeps playerShoot in step.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static methods dereference it, so they need Awake to have run first.
    /// </summary>
    public static PlayerController instance;

    /// <summary>
    /// Holds the last value passed to OnChangeFire(bool), so a release sends false only once, and
    /// OnChangeMove reads it.
    /// </summary>
    public bool playerShoot = false;

    public InputSettings inputSettings;

    public Vector2 playerMoveDirection = Vector2.zero;
    public Vector2 playerLookDirection = Vector2.zero;
    /// <summary>
    /// Cached in Update before the listener runs; SendAxis sends this position, not the move
    /// vector.
    /// </summary>
    public Vector2 playerTransformPosition = Vector2.zero;

    private void Awake()
    {
        instance = this;
        // For any other control type nothing is registered here, and Update skips the call while
        // listner is null.
        switch (GameConfig.playerControlType)
        {
            case PlayerControllerType.gamepad:
                GameConfig.InputSettings.SetInputListner(GamepadInput);
                break;

            case PlayerControllerType.pc:
                GameConfig.InputSettings.SetInputListner(KeyboardAndMouseInput);
                break;

            default:
                break;
        }

        inputSettings = GameConfig.InputSettings;
    }

    private void Update()
    {
        // The !instance test uses Unity's object truth check, so it also stops once this component
        // is destroyed.
        if (!instance || !BattleController.localPlayerIsEntered || BattleUI.inShop)
            return;

        playerTransformPosition = BattleController.localPlayer.transform.position;

        if (inputSettings.listner != null)
            inputSettings.listner();

        // The camera's ortho size changes depending on whether the player is moving.
        BattleUI.instance.Cam.ChangeOrthoSize(playerMoveDirection != Vector2.zero);
    }

    public void KeyboardAndMouseInput()
    {
        Vector2 axisDir = Vector2.zero;
        // Opposite keys do not cancel out: holding up and down together gives y = 1, and holding
        // left and right together gives x = -1.
        if (Input.GetKey(inputSettings.moveUp))
        {
            axisDir.y = Vector2.up.y;
        }
        else if (Input.GetKey(inputSettings.moveDown))
        {
            axisDir.y = Vector2.down.y;
        }

        if (Input.GetKey(inputSettings.moveLeft))
        {
            axisDir.x = Vector2.left.x;
        }
        else if (Input.GetKey(inputSettings.moveRight))
        {
            axisDir.x = Vector2.right.x;
        }

        // A fire press is ignored while the pointer is over a UI object, so clicking a button does
        // not shoot; a release there still stops the fire.
        if (!EventSystem.current.IsPointerOverGameObject() || !Input.GetKey(inputSettings.fire))
        {
            if (Input.GetKey(inputSettings.fire))
            {
                OnChangeFire(true);
            }
            else if (playerShoot)
            {
                OnChangeFire(false);
            }
        }

        if (Input.GetKeyUp(inputSettings.reload))
        {
            BattleUI.instance.ClickWeaponReload();
        }

        // The Vector3 difference is narrowed to a Vector2, dropping z. If the cursor is on the
        // player, normalized is zero and the old look direction is kept.
        Vector2 lookDir = Camera.main.ScreenToWorldPoint(Input.mousePosition) - BattleController.localPlayer.transform.position;

        SetAxisAndDirection(axisDir, lookDir.normalized);
    }

    public void GamepadInput()
    {
        float axisX = Input.GetAxis("Horizontal");
        float axisY = Input.GetAxis("Vertical");
        Vector2 axisDir = new Vector2(axisX, axisY);

        float dirX = Input.GetAxis("HorizontalAim");
        float dirY = Input.GetAxis("VerticalAim");
        Vector2 lookDir = new Vector2(dirX, dirY);

        // With the aim stick centred, the player faces the move direction; if both sticks are
        // centred, the look direction stays unchanged.
        if (lookDir == Vector2.zero)
        {
            lookDir = axisDir;
        }

        // While fire is held, OnChangeFire(true) runs every frame; on release, playerShoot lets
        // false be sent once.
        if (Input.GetKey(inputSettings.fire))
        {
            OnChangeFire(true);
        }
        else if (playerShoot)
        {
            OnChangeFire(false);
        }

        if (Input.GetKeyUp(inputSettings.reload))
        {
            BattleUI.instance.ClickWeaponReload();
        }

        if (Input.GetKeyUp(inputSettings.nextWeapon))
        {
            BattleUI.instance.ClickWeaponSwitch(false);
        }

        if (Input.GetKeyUp(inputSettings.previousWeapon))
        {
            BattleUI.instance.ClickWeaponSwitch(true);
        }

        if (Input.GetKeyUp(inputSettings.buttonShop))
        {
            BattleUI.instance.ClickOpenShop();
        }

        if (Input.GetKeyUp(inputSettings.buttonUpgrade))
        {
            BattleUI.instance.ClickUpgradeWeapon();
        }

        if (Input.GetKeyUp(inputSettings.buttonSettings))
        {
            BattleUI.instance.ClickOptions();
        }

        // The leaderboard opens when the key goes down and closes when it comes up, so it shows
        // only while the key is held.
        if (Input.GetKeyDown(inputSettings.buttonLeaderboard))
        {
            BattleUI.instance.ClickTableButton(true);
        }

        if (Input.GetKeyUp(inputSettings.buttonLeaderboard))
        {
            BattleUI.instance.ClickTableButton(false);
        }

        if (Input.GetKeyUp(inputSettings.buttonEmoji))
        {
            // Toggles the emoji panel, based on whether its content box is currently active.
            BattleUI.instance._emojiPanel.ShowPanel(!BattleUI.instance._emojiPanel.contentBox.gameObject.activeInHierarchy);
        }

        SetAxisAndDirection(axisDir, lookDir);
    }

    /// <summary>
    /// Changes only the move vector; the look direction is sent unchanged.
    /// </summary>
    public static void SetMovementAxis(Vector2 axis)
    {
        instance.playerMoveDirection = axis;

        BattleController.localPlayer.Prediction(instance.playerMoveDirection, instance.playerLookDirection);
        BattleController.SendAxis(instance.playerTransformPosition, instance.playerLookDirection);
    }

    public static void SetLookDirection(Vector2 dir)
    {
        // A zero direction is ignored, so letting go of the stick keeps the last facing.
        if (dir != Vector2.zero)
        {
            instance.playerLookDirection = dir;
        }

        BattleController.localPlayer.Prediction(instance.playerMoveDirection, instance.playerLookDirection);
        BattleController.SendAxis(instance.playerTransformPosition, instance.playerLookDirection);
    }

    public static void SetAxisAndDirection(Vector2 axis, Vector2 dir)
    {
        instance.playerMoveDirection = axis;
        if (dir != Vector2.zero)
        {
            instance.playerLookDirection = dir;
        }
        BattleController.localPlayer.Prediction(instance.playerMoveDirection, instance.playerLookDirection);
        BattleController.SendAxis(instance.playerTransformPosition, instance.playerLookDirection);
    }

    public static void OnChangeDir(Vector2 dir)
    {
        SetLookDirection(dir);
    }

    /// <summary>
    /// This overload only aims: it sets the look direction in manual mode and does nothing in other
    /// modes.
    /// </summary>
    public static void OnChangeFire(Vector2 dir)
    {
        if (SettingsManager.Control == MobileControlType.manual)
        {
            SetLookDirection(dir);
        }
    }

    public static void OnChangeMove(Vector2 axis)
    {
        // In manual mode, when the player is not shooting and isMoveRotation is set, moving also
        // turns the player to face the movement. Otherwise only the move vector changes.
        if (SettingsManager.Control == MobileControlType.manual && !instance.playerShoot && BattleUI.isMoveRotation)
        {
            SetAxisAndDirection(axis, axis);
        }
        else
        {
            SetMovementAxis(axis);
        }
    }

    public static void OnChangeFire(bool val)
    {
        // The fire state goes to BattleController first, then playerShoot is updated to match.
        BattleController.SetFire(val);
        instance.playerShoot = val;
    }
}
