using UnityEngine;

/// <summary>
/// Default keyboard and mouse bindings; each value is a Unity KeyCode number, so renumbering the
/// enum would silently change the keys.
/// </summary>
public class MouseKeyboardInputSettings : InputSettings
{

    public MouseKeyboardInputSettings() : base()
    {
        moveUp = 119;
        moveDown = 115;
        moveLeft = 97;
        moveRight = 100;
        // Mouse button rather than a keyboard key, so fire is read through the same key-code path
        // as the others.
        fire = 323;
        reload = 101;
        groupPistols = 49;
        groupShootguns = 50;
        groupRifle = 51;
        groupSniperRifle = 52;
        nextWeapon = 118;
        previousWeapon = 99;
        lastUsedWeapon = 113;
        buttonShop = 116;
        buttonUpgrade = 102;
        buttonSettings = 27;
        buttonLeaderboard = 9;
        buttonEmoji = 103;

    }

}
