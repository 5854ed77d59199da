/*
 * Shows or hides a shop price entry, then fills its labels from store product data. Init reads the
 * settings fields, asks goldShop for the metadata of googleKey, and writes the formatted localized
 * price and the currency code.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class GoldShopOldPrice : MonoBehaviour
{
	public string googleKey;
	public GoldShop goldShop;
	public Text priceLabel;
	public Text cashType;
	public bool isEnabled;

	public GoldShopOldPrice()
	{
	}

	public void Init()
	{
		if (!isEnabled)
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			base.gameObject.SetActive(true);
		}
		// The labels are still filled when the object has just been hidden. If no product data is
		// found, the method returns and the labels keep their old text.
		if (this.googleKey != string.Empty)
		{
			ProductMetadata productData = this.goldShop.GetProductData(this.googleKey);
			if (productData == null)
			{
				return;
			}
			if (this.priceLabel != null)
			{
				this.priceLabel.text = this.PriceFormatter(productData.localizedPrice);
			}
			if (this.cashType != null)
			{
				this.cashType.text = productData.isoCurrencyCode.ToUpper();
			}
		}
	}

	/// <summary>
	/// This turns 1234.5 into "1,234.50". The separators follow the current culture.
	/// </summary>
	private string PriceFormatter(decimal price)
	{
		return string.Format("{0:#,0.00}", price);
	}
}
