/// <summary>
/// Mutable holder for a single object value in val, set through the constructor or directly.
/// </summary>
internal class ValueObject
{
    public object val;

    public ValueObject()
    {
    }

    public ValueObject(object aVal)
    {
        val = aVal;
    }
}
