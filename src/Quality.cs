/// <summary>
/// Byte-sized flags enum; Hd and Sd are separate bits, so both can be set together.
/// </summary>
public enum Quality : byte { None = 0, Hd = 1 << 0, Sd = 1 << 1, }
