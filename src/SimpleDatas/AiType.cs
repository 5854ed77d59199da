namespace SimpleDatas
{
    /// <summary>
    /// A bot's kind on the local server. The code names none of its values.
    /// </summary>
    public enum AiType
    {
    }
}
