// Stand-in for TaxCollectData.Library (the tax authority's client; not served here): the Verhoeff check digit used in tax ids.
using TaxCollectData.Library.Abstraction;

namespace TaxCollectData.Library;

public class VerhoffProvider : IVerhoffProvider
{
    private static readonly int[,] D =
    {
        { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, { 1, 2, 3, 4, 0, 6, 7, 8, 9, 5 }, { 2, 3, 4, 0, 1, 7, 8, 9, 5, 6 },
        { 3, 4, 0, 1, 2, 8, 9, 5, 6, 7 }, { 4, 0, 1, 2, 3, 9, 5, 6, 7, 8 }, { 5, 9, 8, 7, 6, 0, 4, 3, 2, 1 },
        { 6, 5, 9, 8, 7, 1, 0, 4, 3, 2 }, { 7, 6, 5, 9, 8, 2, 1, 0, 4, 3 }, { 8, 7, 6, 5, 9, 3, 2, 1, 0, 4 },
        { 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 }
    };

    private static readonly int[,] P =
    {
        { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, { 1, 5, 7, 6, 2, 8, 3, 0, 9, 4 }, { 5, 8, 0, 3, 7, 9, 6, 1, 4, 2 },
        { 8, 9, 1, 6, 0, 4, 3, 5, 2, 7 }, { 9, 4, 5, 3, 1, 2, 7, 6, 8, 0 }, { 4, 2, 8, 6, 5, 7, 3, 9, 0, 1 },
        { 2, 7, 9, 3, 8, 0, 6, 4, 1, 5 }, { 7, 0, 4, 6, 9, 1, 3, 2, 5, 8 }
    };

    private static readonly int[] Inv = { 0, 4, 3, 2, 1, 5, 6, 7, 8, 9 };

    public virtual int GenerateVerhoff(string number) => Inv[Walk(number, 1)];

    public virtual bool ValidateVerhoff(string number) => Walk(number, 0) == 0;

    private static int Walk(string number, int shift)
    {
        if (string.IsNullOrEmpty(number) || !number.All(char.IsAsciiDigit))
            throw new ArgumentException("Verhoeff input must be decimal digits", nameof(number));
        var c = 0;
        for (var i = 0; i < number.Length; i++)
            c = D[c, P[(i + shift) % 8, number[number.Length - 1 - i] - '0']];
        return c;
    }
}
