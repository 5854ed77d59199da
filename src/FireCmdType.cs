/// <summary>
/// The kind of a fire command. The code names none of its values.
/// </summary>
public enum FireCmdType
{
}
