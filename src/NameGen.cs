/// <summary>
/// Makes pronounceable nicknames: consonants and vowels in turn, the first letter a capital.
/// </summary>
public static class NameGen
{
    private const string Consonants = "bcdfghklmnprstvz";
    private const string Vowels = "aeiou";

    public static string Generate(int length)
    {
        var chars = new char[length];
        // A name starts with a consonant or a vowel at random.
        var vowel = UnityEngine.Random.Range(0, 2) == 0;
        for (var i = 0; i < length; i++)
        {
            var letters = vowel ? Vowels : Consonants;
            chars[i] = letters[UnityEngine.Random.Range(0, letters.Length)];
            vowel = !vowel;
        }
        if (length > 0)
        {
            chars[0] = char.ToUpper(chars[0]);
        }
        return new string(chars);
    }
}
