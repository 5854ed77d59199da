/// <summary>
/// Called with the weapon id that the roulette stops on.
/// </summary>
public delegate void OnRouletSelectHandler(int weaponId);
