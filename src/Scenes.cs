/// <summary>
/// Build indexes of the game's scenes.
/// </summary>
public enum Scenes
{
    Loading = 0,
    Authorisation = 1,
    Main = 2,
    Arena = 3
}
