namespace Velviria.Modules.Trade.Main.ViewModels;

// One printed line of the cashier receipt: product name, quantity, unit price and line total.
public record CashReceiptLine<T1, T2, T3, T4>(T1 Name, T2 Quantity, T3 Price, T4 TotalPrice);
