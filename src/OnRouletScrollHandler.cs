/// <summary>
/// Called with false when a drag of the roulette starts and true when it ends.
/// </summary>
public delegate void OnRouletScrollHandler(bool value);
