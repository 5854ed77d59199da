/// <summary>
/// How the player steers: keyboard and mouse, on-screen joysticks or a gamepad.
/// </summary>
public enum PlayerControllerType
{
    pc = 0,
    mobile = 1,
    gamepad = 2
}
