/*
 * Declares an empty class with no fields, constructors or methods.
 */
using JsonFx.Json;

public class AchivPrize
{
}
