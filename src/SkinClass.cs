/*
 * Immutable skin definition read from a dictionary. The numbers and flags go through Convert, and
 * the ability ids are taken as an int array.
 */
using System;
using System.Collections.Generic;

public class SkinClass
{
	public readonly int Id;

	public readonly string Name;

	public readonly bool IsDisplayedInShop;

	public readonly bool IsDisplayed;

	public readonly int[] AbilitysId;

	public readonly string SpecialPrice;

	public readonly int GoldPrice;

	public SkinClass(Dictionary<string, object> data)
	{
		this.Id = Convert.ToInt32(data["_id"]);
		this.Name = Convert.ToString(data["name"]);
		this.IsDisplayedInShop = Convert.ToBoolean(data["isDisplayedInShop"]);
		this.IsDisplayed = Convert.ToBoolean(data["isDisplayed"]);
		// The "as" cast leaves this null when the value is not exactly an int[]. SpecialPrice
		// stays as raw text.
		this.AbilitysId = data["abilitysId"] as int[];
		this.SpecialPrice = Convert.ToString(data["specialprice"]);
		this.GoldPrice = Convert.ToInt32(data["goldprice"]);
	}
}
