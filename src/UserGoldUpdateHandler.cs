/// <summary>
/// Called with the user's new gold after a purchase.
/// </summary>
public delegate void UserGoldUpdateHandler(int gold);
