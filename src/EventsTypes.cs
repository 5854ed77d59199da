/// <summary>
/// Seasonal events. Each one runs in its own dates (see EventsManager) and keeps its own states.
/// </summary>
public enum EventsTypes
{
    Halloween = 0,
    Cristmass = 1
}
