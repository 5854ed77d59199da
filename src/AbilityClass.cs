/*
 * Builds an ability record from a deserialized map, converting each entry to its field's type.
 */
using System;
using System.Collections.Generic;

public class AbilityClass
{
    public int Id;
    public bool isActivated;
    public string Name;
    public float Value;

    /// <summary>
    /// Every key read here must be present, or the indexer throws.
    /// </summary>
    public AbilityClass(Dictionary<string, object> data)
    {
        Id = Convert.ToInt32(data["_id"]);
        Name = Convert.ToString(data["name"]);
        isActivated = Convert.ToBoolean(data["isActivated"]);
        Value = Convert.ToSingle(data["value"]);
    }
}
