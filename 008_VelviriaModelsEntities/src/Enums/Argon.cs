namespace Velviria.Models.Enums.Argon
{
    public enum ArgonCoins
    {
        NobitexArgon
    }

    public enum ArgonCommissionTypes
    {
        Commission,
        Referral
    }
}
