/*
 * Reads one weapon record from a byte array, starting at cursor p. Each call advances p by 32
 * bytes, so repeated calls read consecutive records.
 */
using System;

public class Weapon
{
	public readonly int Id;

	public readonly int Group;

	public readonly int Level;

	public readonly int Damage;

	public readonly float Rate;

	public readonly float Reload;

	public readonly int Ammo;

	public readonly int Pellet;

	public readonly float Angle;

	public readonly int Range;

	public readonly float Seek;

	public readonly float Move;

	public readonly int Price;

	public float[] Parameters;

	public Weapon(ref int p, byte[] bytes)
	{
		// The first byte of each record is skipped without being read.
		p++;
		// These byte fields hold 0–255 only. The float fields and Price use BitConverter's machine
		// byte order, and Parameters is not set here.
		this.Id = bytes[p++];
		this.Group = bytes[p++];
		this.Level = bytes[p++];
		this.Damage = bytes[p++];
		this.Rate = BitConverter.ToSingle(bytes, p);
		p += 4;
		this.Reload = BitConverter.ToSingle(bytes, p);
		p += 4;
		this.Ammo = bytes[p++];
		this.Pellet = bytes[p++];
		this.Angle = BitConverter.ToSingle(bytes, p);
		p += 4;
		this.Range = bytes[p++];
		this.Seek = BitConverter.ToSingle(bytes, p);
		p += 4;
		this.Move = BitConverter.ToSingle(bytes, p);
		p += 4;
		this.Price = BitConverter.ToInt32(bytes, p);
		p += 4;
	}
}
