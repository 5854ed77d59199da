/// <summary>
/// A store product: Code is its store key, Requires the items it needs first.
/// </summary>
public class InAppProduct : InAppItem
{
	public string Code;

	public UnityEngine.Purchasing.ProductType ProdType;

	public InAppItem[] Requires;
}
