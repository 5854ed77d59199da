/// <summary>
/// The team a map task belongs to, the first part of its sprite key.
/// </summary>
public enum TeamsType
{
    Red = 0,
    Blue = 1
}
