/// <summary>
/// Holds a room's id, address, port, hash, team, two team kill counters and money values.
/// </summary>
public class RoomData {
    public int Id;
    public string Ip;
    public int Port;
    public string Hash;
    public int Team;
    public int[] TeamKillCount = new int[2];
    public int MoneyPickUp = 50;
    public int KillCost = 400;
}
