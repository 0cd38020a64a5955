using System.Text;

/// <summary>
/// Roman numerals for the slot names (the hero's name plus deaths + 1, e.g. "HANS IV").
/// </summary>
public static class Roman
{
    static readonly int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
    static readonly string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

    /// <summary>
    /// Greedy from the largest value down: 1994 gives "MCMXCIV". Zero and negatives give "".
    /// </summary>
    public static string ToRoman(int number)
    {
        StringBuilder roman = new StringBuilder();
        for (int i = 0; i < values.Length; i++)
        {
            while (number >= values[i])
            {
                roman.Append(numerals[i]);
                number -= values[i];
            }
        }
        return roman.ToString();
    }
}
