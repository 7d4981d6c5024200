namespace Velviria.Models.Enums;

public enum TransactionType
{
    Sale,
    Purchase,
    BackOfSale,
    WarehouseFactor
}
