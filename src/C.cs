/// <summary>
/// Constants shared with the main server.
/// </summary>
public static class C
{
    /// <summary>
    /// Commands sent to the main server: ReceiveAdsReward on module 0, the rank ones on module 1.
    /// </summary>
    public enum ServerRequest : byte
    {
        ReceiveRankStats = 8,
        GetRankInfo = 9,
        ReceiveAdsReward = 10
    }
}
