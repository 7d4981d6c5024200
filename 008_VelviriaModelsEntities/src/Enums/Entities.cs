namespace Velviria.Models.Enums.Entities
{
    public enum AccountNatures
    {
        Group = 0,
        Kol,
        Moein,
        Tafsili,
        Tafsili2,
        Groupable = Group,
        Financial = Kol,
        GroupLevel = Kol,
        Liability = Kol,
        Moin = Moein,
        Detailed = Moein,
        KolLevel = Moein,
        Income = Moein,
        Tafzil = Tafsili,
        Tafsili1 = Tafsili,
        FloatItem = Tafsili,
        Definition = Tafsili,
        Asset = Tafsili
    }

    public enum AccountTypes
    {
        BS = 0,
        PL,
        Debtor = BS,
        PublicAccount = BS,
        Creditor = PL,
        TemporaryAccount = PL
    }

    public enum ArticleNature
    {
        Bed,
        Bes,
        Bedehkar = Bed,
        Debtor = Bed,
        Debit = Bed,
        Debitor = Bed,
        Deptor = Bed,
        Ba = Bed,
        Mado = Bed,
        Create = Bed,
        بدهکار = Bed,
        Bestankar = Bes,
        Creditor = Bes,
        Credit = Bes,
        Bb = Bes,
        Bede = Bes,
        Invoice = Bes,
        Walfare = Bes,
        بستانکار = Bes
    }

    public enum ArticleStatus
    {

    }

    public enum BuyCheckoutTypes
    {
        Card,
        Cash,
        Credit
    }

    public enum ChequeStatuses
    {
        Received,
        LaterToReceived,
        Transferred,
        Back,
        Spent,
        Issued,
        ReverCharge,
        Collection,
        Vosul2,
        Vasool,
        Spend,
        SpendTheBalance,
        OnPayements,
        Addition = Received,
        ChequeGarantee = Received,
        Daryafti = Received,
        Receive = Received,
        ReceivedCheques = Received,
        Current = Received,
        InSafe = Received,
        Collecting = LaterToReceived,
        DarJaryanVosool = LaterToReceived,
        InRahandazi = LaterToReceived,
        Jaryan = LaterToReceived,
        Sending = Transferred,
        Vagozar = Transferred,
        Vagozari = Transferred,
        Transfer = Transferred,
        Return = Back,
        Barkasht = Back,
        Barkashti = Back,
        BackedCheque = Back,
        Vosool = Spent,
        Vosoolshodeh = Spent,
        Vosul = Spent,
        وصول_شده = Spent,
        Create = Issued,
        Enteghal = Issued,
        NotSettled = Issued,
        Owdat = ReverCharge,
        در_جریان_وصول = Vosul2,
        Remove = OnPayements + 1
    }

    public enum CorporateTypes
    {
        Personnel = 0,
        Customer,
        Person = Personnel
    }

    public enum DiscountTypes
    {

    }

    public enum DocCats
    {
        General = 0,
        Initial,
        Final,
        LossAndProfit,
        Purchase,
        PurchaseResult,
        Sell,
        SellResult,
        Producing,
        Warehouse,
        Receipt,
        CheckTransfer,
        Payment,
        Services,
        Charges,
        IncomingDoc,
        NotSet = General,
        Normal = General,
        Auto = General,
        Mixed = General,
        Other = General,
        FirstPeriod = Initial,
        BeginningOfTime = Initial,
        Open = Initial,
        OpenDocAuto = Initial,
        EndPeriod = Final,
        EndOfTime = Final,
        Close = Final,
        CloseDocAuto = Final,
        CloseAccDoc = LossAndProfit,
        ClosureOfIncomeExpenseAccounts = LossAndProfit,
        PLClose = LossAndProfit,
        BuyFactor = Purchase,
        HesabKharid = Purchase,
        Cartable = Purchase,
        BackOfBuy = PurchaseResult,
        SellFactor = Sell,
        AccDoc = Sell,
        ReturnedSellInvoice = SellResult,
        Production = Producing,
        HavaleAnbar = Warehouse,
        ManagerAccount = Warehouse,
        Receive = Receipt,
        Temp = Receipt,
        Exchequer = CheckTransfer,
        ServiceFactor = Services,
        SellServiceFactor = Services,
        دفترروزنامه = General,
        انتقال = CheckTransfer
    }

    public enum DocReferenceTypes
    {
        WarehouseFactor,
        BuyFactor,
        SellFactor,
        BackOfBuyFactor,
        BackOfSellFactor,
        ServiceFactor,
        ChequeStatus,
        Receive,
        Payment,
        Production,
        Warehouse = WarehouseFactor,
        Buy = BuyFactor,
        BuyOrder = BuyFactor,
        SellFactors = SellFactor,
        Sell = SellFactor,
        Trade = SellFactor,
        خروج_از_انبار = SellFactor,
        BackOfBuy = BackOfBuyFactor,
        BackfOfBuy = BackOfBuyFactor,
        TrBackOfBuy = BackOfBuyFactor,
        BackOfSell = BackOfSellFactor,
        FactorService = ServiceFactor,
        CyclePayment = ChequeStatus,
        ReceiveFactor = Receive,
        Exchequer = Receive,
        PaymentFactor = Payment
    }

    public enum DocSections
    {
        Receive,
        Payment,
        SellFactor,
        BuyFactor
    }

    public enum DocStatus
    {
        Final = 0,
        PreDoc,
        Permenant,
        Failed,
        NotSet = Final,
        Final_Verified = Final,
        Checked = Final,
        Accepted = Final,
        Approved = Final,
        Confirmed = Final,
        Registered = Final,
        Created = Final,
        Active = Final,
        Aadi = Final,
        Pishnevis = PreDoc,
        Drafted = PreDoc,
        Permanent = Permenant,
        ثبت_موقت = PreDoc
    }

    public enum Educations
    {
        Diploma,
        Associate,
        Bachelor,
        Master,
        Doctorate
    }

    public enum EmploymentTypes
    {
        FullTime,
        PartTime,
        Contractual
    }

    public enum ExcelPersonTypes
    {
        Person,
        Legal
    }

    public enum FacProductionModes
    {

    }

    public enum FacProductionStatuses
    {

    }

    public enum FactorReasons
    {
        None = 0,
        Retail,
        Sell,
        Sale = Sell
    }

    public enum FactorTypes
    {
        Official,
        PreFactor,
        Cash,
        POS,
        Buy,
        SellFactor,
        Normal,
        Return,
        Rasmi = Official,
        NormalFactor = Official,
        Taxable = Official,
        Qabz = PreFactor,
        Receipt = PreFactor,
        Sell = Cash,
        Device = Cash,
        BUY_TMP_OPEN = POS
    }

    public enum FloatTypes
    {
        Person,
        Project,
        CostCenter,
        Activity,
        Customer = Person,
        Float = Person,
        HesabTafsili = Person,
        Tafzil = Person,
        DetailFloat = Person,
        Persons = Person,
        People = Person,
        PERSON = Person,
        All = Person,
        فروشنده = Person,
        Projects = Project,
        CostCenters = CostCenter,
        costCenter = CostCenter,
        Normal = CostCenter
    }

    public enum Genders
    {
        Male,
        Female
    }

    public enum InsuranceTypes
    {
        SocialSecurity,
        Other
    }

    public enum Marriages
    {
        Single,
        Married
    }

    public enum Nationalities
    {
        Iranian,
        Foreign
    }

    public enum PSPs
    {

    }

    public enum PatternTypes
    {
        SellFinalize,
        SellFactorGeneral,
        RegisterSellDoc,
        MizanOrderFinished,
        FloatReview
    }

    public enum PaySlipStatuses
    {
        Temporary = 0,
        Submitted,
        Confirmed = Temporary,
        C = Submitted
    }

    public enum PayamakStatus
    {

    }

    public enum PaymentMethods
    {
        Monthly,
        Daily
    }

    public enum PaymentReasons
    {
        Undefined = 0,
        FactorKharid
    }

    public enum PaymentTypes
    {
        Cheque,
        ReceivedCheques,
        Havale,
        Cash,
        Again,
        Other,
        NoCollected = Cheque,
        Received = ReceivedCheques
    }

    public enum PermissionEnums
    {
        TradeCashierRemoveSellFactor,
        ChangeTransferedSellFactor,
        DeletePackage,
        DeleteDoc,
        InsertUpdatePackage,
        SellPreOrder,
        NewAcc,
        EditAcc,
        DeleteAcc,
        ListAcc,
        AccBrowse,
        FloatReport,
        Account,
        AllCoding,
        FloatCenters,
        FloatProjects,
        FloatPersons,
        Coding,
        GenerateProfitLossReport,
        GenerateTrialBalanceReport,
        LegalDepartments,
        NewBuyRequest,
        InsertBuyFactor,
        EditBuyFactor,
        ReceiptList,
        AllFacilities,
        InsertFacility,
        EditFacility,
        AllBarTransport,
        InsertBarTransport,
        EditBarTransport,
        AllPurchaseVouchers,
        InsertPurchaseVouchers,
        EditPurchaseVouchers,
        AllSaleVouchers,
        InsertSaleFactor,
        EditSaleVouchers,
        EditSaleFactor,
        AllSalesInvoices,
        ViewTransactionDocuments,
        InvoiceSettlement,
        SendEInvoiceAsync,
        ServicesInvoices,
        InsertServiceInvoice,
        EditServiceInvoice,
        Services,
        CommodityDetail,
        AllCommodity,
        InsertBarInSaleVouchers,
        BarInSaleVouchers,
        AllWarehouses,
        InsertWarehouse,
        EditWarehouse,
        StockRial,
        stockQuantities,
        AllCommodityUnits,
        Tamudi,
        CommoditySaleReport,
        SalePersonReport,
        PersonSales,
        ChangeCostPermission,
        DeleteInvoice,
        PoorSaleReport = PersonSales,
        DefineAccounts = AllCoding,
        DefineCostCenter = FloatCenters,
        DefineProject = FloatProjects,
        DefinePerson = FloatPersons,
        ListAccounts = Coding,
        ListDocs = ListAcc,
        DetailedAccounts = Account,
        AccMovement = AccBrowse,
        FloatAccounts = FloatReport,
        MainPLReport = GenerateProfitLossReport,
        CMatrixReport = GenerateTrialBalanceReport,
        GLedgerReport = LegalDepartments,
        DefineProduct = AllCommodity,
        BOrderList = ReceiptList,
        BOrderRequests = NewBuyRequest,
        AddBuyRequest = NewBuyRequest,
        WFactorList = AllFacilities,
        WTransferList = AllBarTransport,
        HOList = AllSaleVouchers,
        HODefine = InsertSaleFactor,
        HBList = AllPurchaseVouchers,
        HBDefine = InsertPurchaseVouchers,
        SOList = AllSalesInvoices,
        ODefine = ServicesInvoices,
        TaxManager = Tamudi,
        AvgPriceCorrecting = ChangeCostPermission,
        CustomerSaleReport = CommoditySaleReport,
        PersonSaleReport = SalePersonReport,
        BreakingReport = CommodityDetail,
        MojudyReport = StockRial,
        TedadyReport = stockQuantities,
        SBackList = BarInSaleVouchers,
        SBackSell = InsertBarInSaleVouchers,
        UnitManager = AllCommodityUnits,
        WStoreDefine = AllWarehouses,
        AddDoc = NewAcc,
        NewDoc = NewAcc,
        EditDoc = EditAcc,
        ServiceOrder_New = InsertServiceInvoice,
        ServiceOrder_Edit = EditServiceInvoice,
        RegisterSellFactor = InsertSaleFactor,
        ChangeSellFactor = EditSaleFactor,
        TrBillEditTransfered = DeleteDoc,
        حذف_فاکتور_فروش = DeleteInvoice,
        ویرایش_فاکتور_محتوم = ChangeTransferedSellFactor
    }

    public enum PermissionUnits
    {
        Acc = 0,
        Sal,
        Cashier,
        Dashboard,
        List = Acc,
        Report = Sal
    }

    public enum PersonTypes
    {
        Person,
        Legal
    }

    public enum PriceSides
    {
        None = 0,
        Buy,
        Sell,
        Unknown,
        Price = None,
        JustBuySaleFactor = Buy,
        Bid = Buy,
        Credit = Buy,
        Bargozar = Sell,
        Customer = Sell,
        Sales = Sell,
        Ask = Sell,
        Debit = Sell
    }

    public enum ProductTypes
    {
        Simple = 0,
        Manufacturable,
        MultiDimensional,
        Gold,
        Raw = Simple,
        Goods = Simple,
        Kala = Simple,
        Production = Manufacturable,
        Retail = MultiDimensional,
        Single = MultiDimensional,
        Compound = MultiDimensional,
        OutCom = Gold
    }

    public enum ProductionReasons
    {
        Retail = 0,
        ProductionLine,
        PreparingTheProduct = Retail
    }

    public enum PubTradeSellTypes
    {

    }

    public enum ReceiveTypes
    {
        Bank,
        Cheque,
        Cash,
        CreditCard,
        Other,
        Havale = Bank,
        HAVALE = Bank,
        BankDeposit = Bank,
        Cheaque = Cheque,
        CHEQUE = Cheque,
        CASH = Cash
    }

    public enum ReportFilterTypes
    {
        ByDate = 0,
        ByNumber,
        FromToDate = ByDate
    }

    public enum SalPaySlipTypes
    {
        Monthly,
        Daily
    }

    public enum SalStatuses
    {
        Active,
        Inactive
    }

    public enum Seasons
    {
        Autumn,
        Spring,
        Summer,
        Winter
    }

    public enum SelectedAccountTypes
    {
        Buy,
        CashBox,
        ServiceFactor,
        Sell,
        SellWarehouse,
        SellDiscount,
        Kala,
        P_Sell,
        Warehouse,
        Discount,
        Float,
        AccountTotalTaxs,
        AccountSefareshBuy,
        POSFloatAccount,
        Buyer,
        ProductSells,
        FinalPrice,
        ExReceiveCoding,
        ExCashCoding,
        ExReceiveChequeCoding,
        ExPayChequeCoding,
        ExPayRecieveCoding,
        ExEntezamiCoding,
        ExGiftCoding,
        ExFPCoding,
        ExEshantionCoding,
        ExDiscountCoding,
        ExNesieCoding,
        ExBackCoding,
        SupplierAccountCoding,
        OfficialCustomerAccountCoding,
        UnofficialCustomerAccountCoding,
        WarehouseCoding,
        BuyCostAccount,
        SellCostAccount,
        BuyDiscountCoding,
        EndPriceCoding,
        SellDiscountCoding,
        BuyTaxCoding,
        SellTaxCoding,
        BuyExtraCoding,
        SellExtraCoding,
        SellOfficialCoding,
        SellUnofficialCoding,
        SellBackOfficialCoding,
        SellBackUnofficialCoding,
        Receive_Havale_Online_AccountTo,
        Receive_Cheque_Physical_Account,
        Receive_Cash_AccountFrom,
        Fixed_Purchase_Cash_Repository,
        ChequeWithPersonLaterToReceived,
        ChequeLaterToReceived,
        ChequeTransferred,
        PROFIT_LOSS_CHECQUE,
        SANAD_CHECK,
        PROFIT_LOSS_NAGHD,
        PayableChequeAccount,
        CashAccount,
        PayableChequeAccountForFP,
        AccsRecieveChequesNotClearedRow1,
        AccsRecieveChequesNotClearedRow2,
        SellReceivableDetail,
        ServicesReceivableDetail,
        TransactionCash,
        BackOfSell,
        TaxAvarez,
        ReceivableDetail,
        FloatAccount,
        OfferAccount,
        SaleAccount,
        TaxAvarezDue = SellTaxCoding,
        TaxAvarezReceivable = BuyTaxCoding,
        DiscountIssuedInSales = SellDiscountCoding,
        DiscountReceiveInPurchases = BuyDiscountCoding,
        CostSell = SellCostAccount,
        CostPurchases = BuyCostAccount,
        AddSell = SellExtraCoding,
        Increase = BuyExtraCoding,
        TaxAccount = SellTaxCoding,
        DiscountAccount = SellDiscountCoding,
        CostAccount = SellCostAccount,
        ExtraAccount = SellExtraCoding,
        FactorTaxesAccount = SellTaxCoding,
        ExpenseOfTransportation = SellCostAccount,
        AdditionalFactorAccount = SellExtraCoding
    }

    public enum SellFactorOuterTypes
    {
        None = 0,
        Vitrin,
        Standing,
        SelfService,
        ReadyToEat,
        Main = Standing,
        Media1 = SelfService,
        Media2 = ReadyToEat
    }

    public enum SellFactorStatuses
    {
        None = 0,
        Temporary,
        Havale,
        NeedApproved,
        Approved,
        Pending = Havale,
        Opened = Havale,
        Peyment = Havale,
        WaitForRegister = NeedApproved,
        Submited = Approved,
        Saved = Approved
    }

    public enum SettingScopes
    {
        Application
    }

    public enum SourceTypes
    {
        Velviria = 0,
        Vitrin,
        Snapp,
        DigiJet,
        None = Velviria,
        Normal = Velviria,
        Snap = Snapp,
        DJet = DigiJet,
        Jet = DigiJet
    }

    public enum StatusTypes
    {
        ProfitAndLoss = 0,
        Perpetual,
        Undefined = ProfitAndLoss,
        Active = Perpetual
    }

    public enum TaxFactorStatuses
    {
        New = 0,
        Success = New,
        IsNotSend = New
    }

    public enum ThirdParties
    {

    }

    public enum TransactionTypes
    {
        FirstPeriod = 0,
        Buy,
        Sell,
        Production,
        TransferInProductionMade,
        Warehouse,
        Transferring,
        BackOfSell,
        BackOfBuy,
        TransferredFromPreviousPeriod,
        Inventory,
        FinalCostDefine,
        WarehouseFactorIn,
        WarehouseFactorOut,
        StockOpening = FirstPeriod,
        Mojudi = FirstPeriod,
        StartBalance = FirstPeriod,
        Kharid = Buy,
        BuyFactor = Buy,
        BuyOrder = Buy,
        PDS = Buy,
        SellFactor = Sell,
        FoorushKala = Sell,
        SDS = Sell,
        فروش = Sell,
        MahsoolatTaved = Production,
        ProductionFact = Production,
        FinalProduct = Production,
        ModreficationFi = TransferInProductionMade,
        ProductionCom = TransferInProductionMade,
        Component = TransferInProductionMade,
        Variable = TransferInProductionMade,
        ProductionProductComponent = TransferInProductionMade,
        BargardanHavale = Warehouse,
        WarehouseFactor = Warehouse,
        WarehouseCoupon = Warehouse,
        EntegalAnbar = Transferring,
        WarehouseTransfer = Transferring,
        WarehouseTransferInput = Transferring,
        WarehouseTransaction = Transferring,
        Transfer = Transferring,
        BargardanForosh = BackOfSell,
        ReturnFromSell = BackOfSell,
        PDP = BackOfSell,
        FactorReturn = BackOfSell,
        بازگشت_از_فروش = BackOfSell,
        BargardanKharid = BackOfBuy,
        ReturnFromBuy = BackOfBuy,
        MojudiAvalDore = TransferredFromPreviousPeriod,
        Transfered = TransferredFromPreviousPeriod,
        EndBalance = TransferredFromPreviousPeriod,
        Anbargardani = Inventory,
        WarehouseCount = Inventory
    }

    public enum TxTypes
    {
        ReyGiriPardakht = 0,
        BardashtFee,
        Variz,
        Bardasht,
        BargashtReyGiri,
        BargashtBardashtFee,
        SellCommision,
        Receive,
        Payment,
        Hedging,
        Arbitrage,
        Referral,
        Reygiri = ReyGiriPardakht,
        FeeBardasht = BardashtFee,
        FeeVariz = Variz,
        ReyBardasht = BargashtReyGiri,
        FeeBardashtBargasht = BargashtBardashtFee,
        FeeForoosh = SellCommision,
        Pay = Payment
    }

    public enum WarehouseTypes
    {
        GENERAL = 0,
        INCOMPLETE,
        Main = GENERAL
    }

    [Flags]
    public enum WorkingDays
    {
        Saturday = 1,
        Sunday = 2,
        Monday = 4,
        Tuesday = 8,
        Wednesday = 16,
        Thursday = 32,
        Friday = 64
    }

    public enum ReceiveReasons
    {
        Unknown = 0,
        BuyFactor,
        SellFactor,
        Surgery,
        CardToCard,
        Center,
        Prepayment
    }

    /// <summary>Licensed features of a company that the vendor's server answers for.</summary>
    public enum FeatureTypes
    {
        Payment
    }
}
