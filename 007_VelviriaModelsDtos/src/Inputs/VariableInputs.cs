namespace Velviria.Models.Dtos.Inputs;

// Fill-in numbers of the SMS pattern variables, in the order the document patterns list them.
public static class VariableInputs
{
    public const byte FirstName = 1;
    public const byte Date = 2;
    public const byte Seller = 3;
    public const byte TotalPrice = 4;
}
