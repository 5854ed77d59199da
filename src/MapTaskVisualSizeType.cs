/// <summary>
/// The map tasks' zoom steps, 0 to 2.
/// </summary>
public enum MapTaskVisualSizeType
{
    Small = 0,
    Medium = 1,
    Large = 2
}
