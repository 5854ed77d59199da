using UnityEngine;

/// <summary>
/// Settings of this run: the control type (the joysticks on phones, keyboard and mouse elsewhere)
/// with its key bindings, the editor's bundle platform and the update state the server reported.
/// </summary>
public static class GameConfig
{
    public static PlayerControllerType playerControlType =
        Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer
            ? PlayerControllerType.mobile
            : PlayerControllerType.pc;

    /// <summary>
    /// The bundle platform folder that replaces the running platform's name; empty reads the running
    /// platform's bundles.
    /// </summary>
    public static string EditorCurrentTargetPlatform = string.Empty;

    public static UpdateTypes VersionUpdateState = UpdateTypes.None;

    private static InputSettings _inputSettings;

    /// <summary>
    /// The bindings of the control type; made on first use for the type chosen by then.
    /// </summary>
    public static InputSettings InputSettings
    {
        get
        {
            if (_inputSettings == null)
            {
                switch (playerControlType)
                {
                    case PlayerControllerType.pc:
                        _inputSettings = new MouseKeyboardInputSettings();
                        break;
                    case PlayerControllerType.gamepad:
                        _inputSettings = new GamepadInputSettings();
                        break;
                    default:
                        _inputSettings = new MobileInputSettings();
                        break;
                }
            }
            return _inputSettings;
        }
    }
}
