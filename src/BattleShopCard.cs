/*
 * Holds one shop card: slot index, weapon, price, allow flag and float parameters.
 */
using UnityEngine;

public class BattleShopCard
{
    public int Index;
    public WeaponData Weapon;
    public int Price;
    public bool Allow;
    public float[] Parameters;
}
