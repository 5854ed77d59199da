namespace Network
{
    /// <summary>
    /// The target (module) byte of the battle server's packets. START is module 2 on the main
    /// server too, where the battle result is asked for.
    /// </summary>
    public enum StatePackageType : byte
    {
        START = 2
    }
}
