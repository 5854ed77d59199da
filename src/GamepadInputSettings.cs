/*
 * Gives a gamepad its input bindings by setting each action field inherited from InputSettings to
 * a Unity joystick button code, stored as a plain int rather than as a KeyCode.
 */
using UnityEngine;

public class GamepadInputSettings : InputSettings {
	/// <summary>
	/// Fixed gamepad binding codes for each action.
	/// </summary>
	public GamepadInputSettings(){
		// The casts to int let these codes fill the same integer fields that other InputSettings
		// types use.
		fire = (int)KeyCode.JoystickButton5;
		reload = (int)KeyCode.JoystickButton4;
		nextWeapon = (int)KeyCode.JoystickButton7;
		previousWeapon = (int)KeyCode.JoystickButton6;
		buttonShop = (int)KeyCode.JoystickButton3;
		buttonUpgrade = (int)KeyCode.JoystickButton2;
		buttonSettings = (int)KeyCode.JoystickButton9;
		buttonLeaderboard = (int)KeyCode.JoystickButton1;
		buttonEmoji = (int)KeyCode.JoystickButton0;
	}
}
