/*
 * Confirmation dialog. Init registers it for escape handling and stores the item id and callback.
 * Yes unregisters, calls the callback with that id and hides the dialog. No and Escape only
 * unregister and hide.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityTools;
using UnityTools.Localization;

public class WeaponGoldShopDialogWindow : MonoBehaviour, IEscapeHandler
{
	public Image weaponImage;
	public Text DialogText;
	public Text AskText;
	public Text ButtonYesText;
	public Text ButtonNoText;
	int itemId = 0;
	Action<int> clickYes;

	public void Init(int _itemId,Sprite _image, bool success, string message, Action<int> callback)
	{
		MainController.RegisterEscape(this);
		itemId = _itemId;
		weaponImage.sprite = _image;
		clickYes = callback;

		// Both branches show the message. Only failure adds the not-enough-money question under
		// it.
		if (success)
		{
			DialogText.text = message;
			AskText.text = string.Empty; 
		}
		else
		{
			DialogText.text = message;
			AskText.text = LanguageManager.Get("$notenoughtmoneyask"); 
		}
	}

	public void ClickYes(){
		MainController.UnRegisterEscape(this);
		clickYes(itemId);
		gameObject.SetActive(false);
	}

	public void ClickNo(){
		MainController.UnRegisterEscape(this);
		gameObject.SetActive(false);
	}

	public void EscapeHandler()
	{
		ClickNo();
	}
}
