using UnityEngine;

public class GamepadInputSettings : InputSettings {
	/// <summary>
	/// Fixed gamepad binding codes for each action.
	/// </summary>
	public GamepadInputSettings(){
		fire = 335;
		reload = 334;
		nextWeapon = 337;
		previousWeapon = 336;
		buttonShop = 333;
		buttonUpgrade = 332;
		buttonSettings = 339;
		buttonLeaderboard = 331;
		buttonEmoji = 330;
	}
}
