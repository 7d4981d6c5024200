namespace Velviria.Projects.Argon.Data.Models.Inputs;

/// <summary>
/// Marks the input records of the exchange's transactions.
/// </summary>
public interface IInput
{
}
