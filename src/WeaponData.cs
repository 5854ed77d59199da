/// <summary>
/// The older byte record of a weapon's stats, read from the start of data in Weapon's layout.
/// </summary>
public class WeaponData
{
	public readonly int Damage;

	public readonly float Rate;

	public readonly float Reload;

	public readonly int Ammo;

	public readonly int Range;

	public readonly float Seek;

	public readonly float Move;

	public WeaponData(byte[] data)
	{
		var p = 0;
		var weapon = new Weapon(ref p, data);
		this.Damage = weapon.Damage;
		this.Rate = weapon.Rate;
		this.Reload = weapon.Reload;
		this.Ammo = weapon.Ammo;
		this.Range = weapon.Range;
		this.Seek = weapon.Seek;
		this.Move = weapon.Move;
	}
}
