/// <summary>
/// Analytics event categories; the name becomes the category.
/// </summary>
public enum StatEventGroup
{
    UsersActions = 0
}
