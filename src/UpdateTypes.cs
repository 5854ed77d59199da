/// <summary>
/// Whether the client must update, as the int that the server sends: Soft offers it, Hard
/// requires it.
/// </summary>
public enum UpdateTypes
{
    None = 0,
    Soft = 1,
    Hard = 2
}
