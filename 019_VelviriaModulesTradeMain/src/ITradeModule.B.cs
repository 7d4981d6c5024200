using Prism.Ioc;
using Prism.Mvvm;
using Velviria.Modules.Trade.Main.ViewModels;
using Velviria.Modules.Trade.Main.Views;

namespace Velviria.Modules.Trade.Main;

public partial class ITradeModule
{
    partial void RegisterTypesB(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterForNavigation<AvgPriceCorrectionView>("AvgPriceCorrectionView");
        containerRegistry.RegisterForNavigation<NormalCashView>("NormalCashView");
        containerRegistry.RegisterForNavigation<PLProductsView>("PLProductsView");
        containerRegistry.RegisterForNavigation<PersonSellReportView>("PersonSellReport");
        containerRegistry.RegisterForNavigation<PoorSellReportView>("PoorSellReportView");
        containerRegistry.RegisterForNavigation<ProductRelationsView>("ProductRelationsView");
        containerRegistry.RegisterForNavigation<ProductsView>("ProductsView");
        containerRegistry.RegisterForNavigation<PubManagementView>("PubManagementView");
        containerRegistry.RegisterForNavigation<PubSellFactorsView>("PubSellFactorsView");
        containerRegistry.RegisterForNavigation<PubSettingsView>("PubSettingsView");
        containerRegistry.RegisterForNavigation<ReviewSellReportView>("ReviewSellReportView");
        containerRegistry.RegisterForNavigation<SellHavaleListView>("SellHavaleListView");
        containerRegistry.RegisterForNavigation<SellHavaleView>("SellHavaleView");
        containerRegistry.RegisterForNavigation<SellOrderListView>("SellOrderListView");
        containerRegistry.RegisterForNavigation<SellOrderView>("SellOrderView");
        containerRegistry.RegisterForNavigation<SellPreOrdersView>("SellPreOrdersView");
        containerRegistry.RegisterForNavigation<ServiceFactorListView>("ServiceFactorListView");
        containerRegistry.RegisterForNavigation<ServiceOrderView>("ServiceOrderView");
        containerRegistry.RegisterForNavigation<ServicesListView>("ServicesListView");
        containerRegistry.RegisterForNavigation<SubmitWarehouseFactorsView>("SubmitWarehouseFactorsView");
        containerRegistry.RegisterForNavigation<TaxManagementView>("TaxManagementView");
        containerRegistry.RegisterForNavigation<TaxSellFactorsView>("TaxSellFactorsView");
        containerRegistry.RegisterForNavigation<TaxServiceFactorsView>("TaxServiceFactorsView");
        containerRegistry.RegisterForNavigation<TaxSettingsView>("TaxSettingsView");
        containerRegistry.RegisterForNavigation<UncompleteOrdersView>("UncompleteOrdersView");
        containerRegistry.RegisterForNavigation<UnitsView>("UnitsView");
        containerRegistry.RegisterForNavigation<WarehouseFactorListView>("WarehouseFactorListView");
        containerRegistry.RegisterForNavigation<WarehouseFactorView>("WarehouseFactorView");
        containerRegistry.RegisterForNavigation<WarehouseTransferListView>("WarehouseTransferListView");
        containerRegistry.RegisterForNavigation<WarehouseTransferView>("WarehouseTransferView");

        containerRegistry.RegisterDialog<NumberDView, NumberDViewModel>("NumberDView");
        containerRegistry.RegisterDialog<PreOrderItemsDView, PreOrderItemsDViewModel>("PreOrderItemsDView");
        containerRegistry.RegisterDialog<PreOrderStatusDView, PreOrderStatusDViewModel>("PreOrderStatusDView");
        containerRegistry.RegisterDialog<PriceChangerDView, PriceChangerDViewModel>("PriceChangerDView");
        containerRegistry.RegisterDialog<ReOrderFactorsDView, ReOrderFactorsDViewModel>("ReOrderFactorsDView");
        containerRegistry.RegisterDialog<ReceivePishgamanDView, ReceivePishgamanDViewModel>("ReceivePishgamanDView");
        containerRegistry.RegisterDialog<RequestStatusDView, RequestStatusDViewModel>("RequestStatusDView");
        containerRegistry.RegisterDialog<SellPrintTypeDView, SellPrintTypeDViewModel>("SellPrintTypeDView");
        containerRegistry.RegisterDialog<SendFactorsToTaxDView, SendFactorsToTaxDViewModel>("SendFactorsToTaxDView");
        containerRegistry.RegisterDialog<SendBackFactorsToTaxDView, SendFactorsToTaxDViewModel>("SendBackFactorsToTaxDView");
        containerRegistry.RegisterDialog<SendServiceToTaxDView, SendServiceToTaxDViewModel>("SendServiceToTaxDView");
        containerRegistry.RegisterDialog<ShowBackListDView, ShowBackListDViewModel>("ShowBackListDView");
        containerRegistry.RegisterDialog<ShowBackOfSellsListDView, ShowBackOfSellsDViewModel>("ShowBackOfSellsListDView");
        containerRegistry.RegisterDialog<ShowNegativeMojudiDView, ShowNegativeMojudiDViewModel>("ShowNegativeMojudiDView");
        containerRegistry.RegisterDialog<SimpleModernAddCustomerDView, SimpleModernAddCustomerDViewModel>("SimpleModernAddCustomerDView");
        containerRegistry.RegisterDialog<SimpleModernCashierListDView, SimpleModernCashierListDViewModel>("SimpleModernCashierListDView");
        containerRegistry.RegisterDialog<TaxCheckStatusDView, TaxCheckStatusDViewModel>("TaxCheckStatusDView");
        containerRegistry.RegisterDialog<TradeClosingDView, TradeClosingDViewModel>("TradeClosingDView");
        containerRegistry.RegisterDialog<WarehouseAccessDView, WarehouseAccessDViewModel>("WarehouseAccessDView");

        // The cashier's window (opened by OnInitialized) has no view model of its own name; it runs the cash desk's.
        ViewModelLocationProvider.Register<SimpleModernCashView, NormalCashWindowViewModel>();
    }
}
