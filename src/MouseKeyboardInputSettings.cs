/*
 * Fills every InputSettings binding in the constructor, so a new instance is ready to use. The
 * fields stay public and can be reassigned later.
 */
using UnityEngine;

/// <summary>
/// Default keyboard and mouse bindings, each stored as a Unity KeyCode number.
/// </summary>
public class MouseKeyboardInputSettings : InputSettings
{

    public MouseKeyboardInputSettings() : base()
    {
        moveUp = (int)KeyCode.W;
        moveDown = (int)KeyCode.S;
        moveLeft = (int)KeyCode.A;
        moveRight = (int)KeyCode.D;
        // Fire uses the left mouse button; every other action uses a keyboard key.
        fire = (int)KeyCode.Mouse0;
        reload = (int)KeyCode.E;
        // Weapon groups map to number-row keys 1 to 4, in field order.
        groupPistols = (int)KeyCode.Alpha1;
        groupShootguns = (int)KeyCode.Alpha2;
        groupRifle = (int)KeyCode.Alpha3;
        groupSniperRifle = (int)KeyCode.Alpha4;
        nextWeapon = (int)KeyCode.V;
        previousWeapon = (int)KeyCode.C;
        lastUsedWeapon = (int)KeyCode.Q;
        buttonShop = (int)KeyCode.T;
        buttonUpgrade = (int)KeyCode.F;
        buttonSettings = (int)KeyCode.Escape;
        buttonLeaderboard = (int)KeyCode.Tab;
        buttonEmoji = (int)KeyCode.G;

    }

}
