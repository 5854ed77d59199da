/*
 * Holds input bindings as integer codes plus one optional callback. Subclasses fill the codes in
 * their constructors, and the callback is stored through SetInputListner and read back through
 * listner.
 */
using UnityEngine;
using System;

public class InputSettings
{

    System.Action _listner;

    public int moveUp;
    public int moveDown;
    public int moveLeft;
    public int moveRight;

    public int fire;
    public int reload;

    public int groupPistols;
    public int groupShootguns;
    public int groupRifle;
    public int groupSniperRifle;

    public int nextWeapon;
    public int previousWeapon;
    public int lastUsedWeapon;

    public int buttonShop;
    public int buttonUpgrade;
    public int buttonSettings;
    public int buttonLeaderboard;
    public int buttonEmoji;

    public InputSettings()
    {

    }

    public System.Action listner
    {
        get
        {
            return _listner;
        }
    }

    /// <summary>
    /// Replaces any stored callback instead of adding to it, so only the last one set is kept.
    /// Passing null clears it, and listner then returns null.
    /// </summary>
    public void SetInputListner(System.Action _listner)
    {
        this._listner = _listner;
    }

}
