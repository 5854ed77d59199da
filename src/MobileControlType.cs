/// <summary>
/// The fire joystick's scheme, the index of the options window's control toggle: manual sends the
/// fire state with the stick's direction, auto fires by a tap and aims with the swipe rotator.
/// </summary>
public enum MobileControlType
{
    manual = 0,
    auto = 1
}
