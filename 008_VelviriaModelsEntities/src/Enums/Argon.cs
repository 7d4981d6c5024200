namespace Velviria.Models.Enums.Argon
{
    public enum ArgonCoins
    {
    }

    public enum ArgonCommissionTypes
    {
    }
}
