/*
 * Builds map settings from a loosely typed dictionary, turning each respawn entry's X and Y into a
 * Vector and parsing the numeric fields through ToString.
 */
using System.Collections.Generic;

public class MapData
{
    public int Id;
    public Vector[] RespawnPoints;
    /// <summary>
    /// The constructor never reads this from the data, so it stays 50.
    /// </summary>
    public int UpdateTime = 50;
    public int RoundTime = 300;
    public int MaxKills = 120;

    public MapData(Dictionary<string, object> data)
    {
        // Throws if this key is missing or its value is not a dictionary array.
        Dictionary<string, object>[] points = (Dictionary<string, object>[])data["RespawnPoints"];
        Vector[] parsedPoints = new Vector[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            parsedPoints[i] = new Vector(float.Parse(points[i]["X"].ToString()), float.Parse(points[i]["Y"].ToString()));
        }
        this.Id = int.Parse(data["Id"].ToString());
        this.MaxKills = int.Parse(data["MaxKills"].ToString());
        this.RoundTime = int.Parse(data["RoundTime"].ToString());
        this.RespawnPoints = parsedPoints;
    }
}
