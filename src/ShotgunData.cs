/*
 * Shotgun weapon data built from bytes by the WeaponData constructor; ToString formats its stats
 * on one line.
 */
using UnityEngine;

public class ShotgunData : WeaponData
{
    public ShotgunData(byte[] data) : base(data)
    {
    }

    public override string ToString()
    {
        return "Shotgun: Dmg " + Damage + " Rate " + Rate + " Reload " + Reload + " ammo " + Ammo +
               " Range " + Range + " seek " + Seek + " move " + Move;
    }
}
