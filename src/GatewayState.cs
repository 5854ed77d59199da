/// <summary>
/// Commands of the main server's module 0. The gold rush sends the same key payload as 8.
/// </summary>
public enum GatewayState : byte
{
    PURCHASE_GOLD = 8
}
