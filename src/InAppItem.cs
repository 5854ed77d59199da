/// <summary>
/// Abstract base for in-app items: an integer id and an allowed flag.
/// </summary>
public abstract class InAppItem
{
	public int Id;

	public bool Allowed;

	protected InAppItem()
	{
	}
}
