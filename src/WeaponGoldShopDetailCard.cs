/*
 * Fills a detail card for one weapon from DataManager's inventory and weapon tables. It shows
 * either an owned stamp or the first stat level's gold price. Buy passes the stored id to
 * WeaponGoldShop.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class WeaponGoldShopDetailCard : MonoBehaviour {
	private int Id;
	private int Group;
	public Image WeaponImage;
	public Text Name;
	public Text Price;
	public GameObject BuyStamp;
	public GameObject AvailableStamp;
	public Text Damage;
	public Text Ammo;
	public Text AttackSpeed;

	public WeaponGoldShop weaponGoldShop;

	public void Refresh(int weaponId)
	{
		int Status = DataManager.User.WeaponsInventory[weaponId];
		var weapon = DataManager.GameWeapons[weaponId];
		Id = weapon.Id;
		Group = weapon.Group;
		WeaponImage.sprite = MainResources.BattleShopWeapons[weaponId];
		Name.text = weapon.Name;

		// An inventory value of 0 or more means owned. A negative value means not bought, and only
		// then is the price label written.
		if(Status >= 0)
		{
			BuyStamp.SetActive(false);
			AvailableStamp.SetActive(true);
		}
		else
		{
			Price.text = DataManager.NumberFormatter(weapon.Stats.First().GoldPrice);
			BuyStamp.SetActive(true);
			AvailableStamp.SetActive(false);
		}

		Damage.text = weapon.ActualStats().Damage.ToString();
		Ammo.text = weapon.ActualStats().Ammo.ToString();
		AttackSpeed.text = weapon.ActualStats().AttackSpeed.ToString();
	}

	public void Buy(){
		weaponGoldShop.TryToBuyWeapon(Id);
	}
}
