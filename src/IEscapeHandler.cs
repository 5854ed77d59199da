/// <summary>
/// A window that closes on the Escape key; MainController calls the last one registered.
/// </summary>
public interface IEscapeHandler
{
    void EscapeHandler();
}
