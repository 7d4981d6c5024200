/*
 * Backs a customer management dialog. When it opens with a customer, it loads that customer's
 * contracts, devices, service articles, reserved plans, repairs, ledger articles and sell factors
 * into bindable collections for the view's grids. Contracts and devices are entered through bound
 * form properties: one add command either inserts a new record or, after an edit command has
 * copied a row into the form, writes the form back into that row's entity. Ledger articles are
 * sorted by document date and given a running Bed/Bes balance, which also feeds the grid's summary
 * row. Other commands open the related document, sell factor, float review or device insurance
 * dialog through region navigation or the dialog service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Projects.Elevator.Data.Models.Dto;
using Velviria.Projects.Elevator.Data.Models.Inputs;
using Velviria.Projects.Elevator.Data.Service;
using Prism.Commands;
using Prism.Common;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Projects.Elevator.Main.ViewModels
{
    /// <summary>
    /// Implements IDialogAware so it is shown through Prism's dialog service, which passes the
    /// customer in as the "customer" dialog parameter.
    /// </summary>
    internal class ElManageCustomerDViewModel : BindableBase, IDialogAware
    {
        private readonly IDialogService dialogService;
        private readonly IElevatorService service;
        private readonly IRegionManager regionManager;
        /// <summary>
        /// These are the device form inputs. EditDevice fills them from a selected row, and
        /// AddDevice reads them and then clears them.
        /// </summary>
        public string DeviceBrand { get => deviceBrand; set => SetProperty(ref deviceBrand, value); }
        public string DeviceModel { get => deviceModel; set => SetProperty(ref deviceModel, value); }
        public string DeviceDescription { get => deviceDescription; set => SetProperty(ref deviceDescription, value); }
        public byte DeviceCapacity { get => deviceCapacity; set => SetProperty(ref deviceCapacity, value); }
        public byte DeviceStops { get => deviceStops; set => SetProperty(ref deviceStops, value); }


        /// <summary>
        /// These are the contract form inputs. FromDate and UntilDate start at the current time and
        /// are reset to it after each save.
        /// </summary>
        public string Number { get => number; set => SetProperty(ref number, value); }
        public string Description { get => description; set => SetProperty(ref description, value); }
        public decimal BasePrice { get => basePrice; set => SetProperty(ref basePrice, value); }
        public DateTime FromDate { get => fromDate; set => SetProperty(ref fromDate, value); }
        public DateTime UntilDate { get => untilDate; set => SetProperty(ref untilDate, value); }

        public CustomerDto Customer { get => customer; set => SetProperty(ref customer, value); }

        public DelegateCommand AddContractCommand { get; set; }
        public DelegateCommand<ContractDto> EditContractCommand { get; set; }
        public DelegateCommand<DeviceDto> EditDeviceCommand { get; set; }
        public DelegateCommand AddDeviceCommand { get; set; }

        public DelegateCommand<DeviceDto> ManageDeviceInsuranceCommand { get; set; }
        public DelegateCommand<CustomerServiceArticleDto> OpenSellFactorCommand { get; set; }
        public DelegateCommand<CustomerServiceArticleDto> OpenDocCommand { get; set; }
        /// <summary>
        /// This receives the grid's unbound-row event args as a plain object, and SetSummaries
        /// casts it back.
        /// </summary>
        public DelegateCommand<object> SetSummariesCommand { get; set; }

        public DelegateCommand OpenFloatReviewCommand { get; set; }


        CustomerDto customer;
        string number;
        DateTime fromDate = DateTime.Now;
        DateTime untilDate = DateTime.Now;
        string description;
        decimal basePrice;
        /// <summary>
        /// If an edit flag is set and its edited entity is non-null, AddContract or AddDevice
        /// updates that entity instead of inserting a new one. The flags are cleared only after a
        /// save completes, so a failed validation leaves the form in edit mode.
        /// </summary>
        bool isContractEdit;
        bool isDeviceEdit;
        ElContract editedContract;
        ElPersonDevice editedDevice;
        string deviceBrand;
        string deviceModel;
        string deviceDescription;
        byte deviceCapacity;
        byte deviceStops;

        /// <summary>
        /// These collections are appended to in OnDialogOpened. Only CustomerRemainResult is
        /// cleared before it is reloaded.
        /// </summary>
        public ObservableCollection<ContractDto> Contracts { get; set; } = new();
        public ObservableCollection<DeviceDto> Devices { get; set; } = new();
        public ObservableCollection<CustomerServiceArticleDto> ServiceArticles { get; set; } = new();
        public ObservableCollection<ServicePlanDto> ReservedServices { get; set; } = new();
        public ObservableCollection<DocArticleDto> CustomerRemainResult { get; set; } = new();
        public ObservableCollection<RepairDto> FailureServices { get; set; } = new();
        public ObservableCollection<SellListDto> CustomerSellFactors { get; set; } = new();

        public ElManageCustomerDViewModel(
            IDialogService dialogService,
            IElevatorService service,
            IRegionManager regionManager
        )
        {
            this.dialogService = dialogService;
            this.service = service;
            this.regionManager = regionManager;
            AddContractCommand = new DelegateCommand(AddContract);
            SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
            EditContractCommand = new DelegateCommand<ContractDto>(EditContract);
            AddDeviceCommand = new DelegateCommand(AddDevice);
            EditDeviceCommand = new DelegateCommand<DeviceDto>(EditDevice);
            ManageDeviceInsuranceCommand = new DelegateCommand<DeviceDto>(ManageDeviceInsurance);
            OpenSellFactorCommand = new DelegateCommand<CustomerServiceArticleDto>(OpenSellFactor);
            OpenDocCommand = new DelegateCommand<CustomerServiceArticleDto>(OpenDoc);
            OpenFloatReviewCommand = new DelegateCommand(OpenFloatReview);
        }

        private void OpenFloatReview()
        {
            // The review is keyed by the customer's FloatItemId, not its Id. The ledger report and
            // the sell factor list use the same key.
            var nav = new NavigationParameters() {
                { "floatId", Customer.Item.FloatItemId },
                { "floatType", FloatTypes.Person }
            };
            regionManager.RequestNavigate("ContentRegion", "FloatsReviewView", nav);
        }

        private void SetSummaries(object obj)
        {
            // Only the three named columns get a value. Any other column is left unhandled for the
            // grid's default behaviour.
            var e = (GridUnBoundRowEventsArgs)obj;
            var items = CustomerRemainResult.ToList();

            if (e.Column.MappingName == "BedAmount")
            {
                // The n0 format adds group separators and drops decimals, so a sum of 1234.5 shows
                // as 1,235 under the current culture's rounding.
                e.Value = $"{items.Sum(a => a.BedAmount):n0}";
                e.Handled = true;
            }
            else if (e.Column.MappingName == "BesAmount")
            {
                e.Value = $"{items.Sum(a => a.BesAmount):n0}";
                e.Handled = true;
            }
            else if (e.Column.MappingName == "Remain")
            {
                // The last row's Remain is the closing balance, because CalculateItems orders rows
                // by document date and carries the balance forward. With no rows the cell gets
                // null.
                e.Value = items.LastOrDefault()?.Remain;
                e.Handled = true;
            }
        }

        private async void OpenDoc(CustomerServiceArticleDto article)
        {
            if (article == null)
                return;

            // The pattern binds docId only when both Service and its DocId are non-null. Otherwise
            // a warning dialog is shown and no navigation happens.
            if (article.Item.Service?.DocId is not { } docId)
            {
                dialogService.ShowMessageDialog("هشدار", "سند سرویس یافت نشد");
                return;
            }

            var nav = new NavigationParameters() {
                { "docId", article.Item.Service.DocId },
                { "isEdit", true }
            };
            regionManager.RequestNavigate("ContentRegion", "AddDocView", nav);
        }

        private async void OpenSellFactor(CustomerServiceArticleDto article)
        {
            if (article == null)
                return;

            // Without a sell factor id there is nothing to open, so a warning is shown instead.
            if (article.Item.SellFactorId == null)
            {
                dialogService.ShowMessageDialog("هشدار", "فاکتور فروش یافت نشد");
                return;
            }

            await service.GetSellFactor(article.Item.SellFactorId);
            var nav = new NavigationParameters() {
                { "sellFactorId", article.Item.SellFactorId },
                { "isEdit", true }
            };
            // The sell order view opens in edit mode for this factor id.
            regionManager.RequestNavigate("ContentRegion", "SellOrderView", nav);
        }

        private void ManageDeviceInsurance(DeviceDto device)
        {
            if (device == null)
                return;
            var parameters = new DialogParameters() { { "device", device }, { "customer", customer } };
            // The empty callback means the insurance dialog's result is not used here.
            dialogService.ShowDialog("ElDeviceInsuranceDView", parameters, t => { });
        }

        private void EditDevice(DeviceDto device)
        {
            // This only copies the row into the form. Nothing is saved until AddDevice runs, and
            // the row's entity is kept so that AddDevice can change it in place.
            isDeviceEdit = true;
            editedDevice = device.Item;
            DeviceBrand = device.Item.Brand;
            DeviceModel = device.Item.Model;
            DeviceCapacity = device.Item.Capacity;
            DeviceStops = device.Item.Stops;
            DeviceDescription = device.Item.Description;
        }

        private async void AddDevice()
        {
            // Brand and model are required. Capacity and stops may stay 0.
            if (string.IsNullOrEmpty(DeviceBrand) || string.IsNullOrEmpty(DeviceModel))
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را وارد کنید");
                return;
            }

            ElPersonDevice device;
            // In edit mode, the entity held by the selected row is changed directly, so the grid
            // row shows the new values once the collection is refreshed.
            if (isDeviceEdit && editedDevice != null)
            {
                editedDevice.Model = DeviceModel;
                editedDevice.Brand = DeviceBrand;
                editedDevice.Capacity = DeviceCapacity;
                editedDevice.Stops = DeviceStops;
                editedDevice.Description = DeviceDescription;
                editedDevice = await service.UpdateDevice(editedDevice);
                Devices.Refresh();
            }
            else
            {
                device = new()
                {
                    Brand = DeviceBrand,
                    Capacity = DeviceCapacity,
                    Description = DeviceDescription,
                    Model = DeviceModel,
                    PersonId = Customer?.Item?.Id ?? throw new Exception("customer is null"),
                    Stops = DeviceStops
                };
                device = await service.InsertDevice(device);
                // The new row's number is one more than the current row count, which continues the
                // 1-based numbering set when the dialog opened.
                Devices.Add(new(device, Devices.Count + 1));
            }

            // The form is cleared and edit mode is left only after a successful update or insert.
            DeviceBrand = DeviceModel = DeviceDescription = string.Empty;
            DeviceCapacity = DeviceStops = 0;
            isDeviceEdit = false;
        }

        private void EditContract(ContractDto contract)
        {
            isContractEdit = true;
            editedContract = contract.Item;
            Number = editedContract.Number;
            BasePrice = editedContract.Price;
            FromDate = editedContract.StartDate;
            UntilDate = editedContract.EndDate;
            Description = editedContract.Description;
        }

        private async void AddContract()
        {
            // A contract needs a number and a non-zero price.
            if (string.IsNullOrEmpty(Number) || BasePrice == 0)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
                return;
            }

            // The overlap check runs against every loaded contract except the one being edited.
            // See HasDateConflicts.
            if (HasDateConflicts(Contracts.ToList(), FromDate, UntilDate))
            {
                dialogService.ShowMessageDialog("هشدار", "تداخل تاریخ در قرارداد ها مجاز نیست");
                return;
            }

            ElContract contract;
            // As with devices, an edit writes into the row's own entity and then refreshes the
            // collection instead of adding a row.
            if (isContractEdit && editedContract != null)
            {
                editedContract.Number = Number;
                editedContract.Price = BasePrice;
                editedContract.StartDate = FromDate;
                editedContract.EndDate = UntilDate;
                editedContract.Description = Description;
                editedContract = await service.UpdateContract(editedContract);
                Contracts.Refresh();
            }
            else
            {
                contract = new()
                {
                    Description = Description,
                    EndDate = UntilDate,
                    Number = Number,
                    PersonId = Customer?.Item?.Id ?? throw new Exception("customer is null"),
                    Price = BasePrice,
                    StartDate = FromDate,
                    Person = Customer.Item
                };
                contract = await service.InsertContract(contract);
                // This follows the same 1-based row numbering as OnDialogOpened, so a third
                // contract gets number 3.
                Contracts.Add(new(contract, Contracts.Count + 1));
            }

            Number = string.Empty;
            Description = string.Empty;
            BasePrice = decimal.Zero;
            FromDate = UntilDate = DateTime.Now;
            isContractEdit = false;
        }

        public string Title => "مدیریت مشتریان";
        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog() => true;
        public void OnDialogClosed() { }

        /// <summary>
        /// The customer parameter is required: a null customer or item throws on the first service
        /// call. Each load is awaited in turn, and a later load starts only after the earlier ones
        /// finish.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            Customer = parameters.GetValue<CustomerDto>("customer");
            var contracts = await service.GetCustomerContracts(Customer.Item.Id);
            if (contracts.Any())
                Contracts.AddRange(contracts.Select((a, i) => new ContractDto(a, i + 1)));
            var devices = await service.GetCustomerDevices(Customer.Item.Id);
            // Devices are added as the service returns them, with no renumbering here.
            Devices.AddRange(devices);
            var articles = await service.GetCustomerServiceArticles(Customer.Item.Id);
            if (articles != null && articles.Any())
                ServiceArticles.AddRange(articles.Select((a, i) => new CustomerServiceArticleDto(a, i + 1)));

            var plans = await service.GetReservedPlans(Customer.Item.Id);
            if (plans.Any())
                ReservedServices.AddRange(plans);

            var findRequest = new ServiceFindRequest()
            {
                CustomerId = Customer.Item.Id
            };
            var repairs = await service.GetRepairs(findRequest);
            FailureServices.AddRange(repairs);

            // The ledger report and the sell factors both use the customer's FloatItemId rather
            // than its Id.
            await GetFloatReport();
            await GetSellFactors();
        }

        private async Task GetSellFactors()
        {
            var request = new SellFactorFindRequest();
            // The request asks for every sell factor of the person in one page, from Skip 0 with
            // Take int.MaxValue.
            request = new()
            {
                Skip = 0,
                Take = int.MaxValue,
                PersonId = Customer?.Item?.FloatItemId
            };
            var list = await service.GetSellFactorList(request);
            // The newest factors come first, ordered by PresentUId from highest to lowest.
            CustomerSellFactors.AddRange(list.OrderByDescending(a => a.PresentUId));
        }

        private async Task GetFloatReport()
        {
            var request = new DocFindRequest()
            {
                From = ConstValues.SaleMali.From.GetValueOrDefault().Date,
                Until = ConstValues.SaleMali.Until.GetValueOrDefault().Date
            };
            // This adds the customer's FloatItemId as PersonId, and it throws if there is no
            // customer.
            GenerateRequest(ref request);
            CustomerRemainResult.Clear();
            var ledgers = await service.GetLedgerArticles(request);
            var items = CalculateItems(ledgers);
            CustomerRemainResult.AddRange(items);
            CustomerRemainResult.Refresh();
        }

        private List<DocArticleDto> CalculateItems(IEnumerable<DocArticleDto> ledgers)
        {
            // Rows are sorted by document date so that each running balance builds on the row
            // before it. Both remain fields are zeroed first, so the result does not depend on any
            // values carried in from the service.
            List<DocArticleDto> items = ledgers.OrderBy(a => a.Article.Doc.DocDate).ToList();
            items.ForEach(a => {
                a.RemainBedAmount = decimal.Zero;
                a.RemainBesAmount = decimal.Zero;
            });
            for (int i = 0; i < items.Count; i++)
            {
                var item = items.ElementAt(i);
                // If a document was merged into another, the row shows the merging document's UId
                // in place of its own.
                if (item.Doc.MergingDoc != null)
                {
                    item.Article.Doc.UId = item.Doc.MergingDoc.UId;
                }
                if (i == 0)
                {
                    item.RemainBedAmount += item.BedAmount;
                    item.RemainBesAmount += item.BesAmount;
                }
                else
                {
                    // The previous row holds a balance on only one side. A positive
                    // RemainBedAmount counts as Bed, and anything else, including a zero balance,
                    // counts as Bes.
                    ArticleNature nature = items[i - 1].RemainBedAmount > 0 ? ArticleNature.Bed : ArticleNature.Bes;
                    // A row with a Bed amount is treated as Bed movement; otherwise its Bes amount
                    // is used. Example: rows Bed 100, Bes 30, Bes 90 give balances Bed 100, then
                    // Bed 70 (100 > 30), then Bes 20 (70 is not > 90, so |70 - 90|).
                    if (item.BedAmount > 0)
                    {
                        if (nature == ArticleNature.Bed)
                        {
                            items[i].RemainBedAmount = item.BedAmount + items[i - 1].RemainBedAmount;
                        }
                        else if (items[i - 1].RemainBesAmount > item.BedAmount)
                        {
                            items[i].RemainBesAmount = items[i - 1].RemainBesAmount - item.BedAmount;
                        }
                        else
                        {
                            items[i].RemainBedAmount = Math.Abs(items[i - 1].RemainBesAmount - item.BedAmount);
                        }
                    }
                    else
                    {
                        if (nature == ArticleNature.Bes)
                        {
                            items[i].RemainBesAmount = item.BesAmount + items[i - 1].RemainBesAmount;
                        }
                        else if (items[i - 1].RemainBedAmount > item.BesAmount)
                        {
                            items[i].RemainBedAmount = items[i - 1].RemainBedAmount - item.BesAmount;
                        }
                        else
                        {
                            items[i].RemainBesAmount = Math.Abs(items[i - 1].RemainBedAmount - item.BesAmount);
                        }
                    }
                    // Only one side may stay non-zero. If a row exactly clears the balance, both
                    // sides end at 0, and the next row then sees a Bes nature.
                    if (items[i].RemainBedAmount > 0)
                    {
                        items[i].RemainBesAmount = 0;
                    }
                    else
                    {
                        items[i].RemainBedAmount = 0;
                    }
                }
                // RemainAmount is signed, positive for a Bed balance and negative for a Bes
                // balance. So Bes 20 gives -20, and its text shows 20 with the Bes label.
                items[i].RemainAmount = items[i].RemainBedAmount > 0 ? items[i].RemainBedAmount : -items[i].RemainBesAmount;
                items[i].Remain = items[i].RemainBedAmount > 0 ? $"{Math.Abs(items[i].RemainAmount):n0} بد" : $"{Math.Abs(items[i].RemainAmount):n0} بس";
            }
            return items;
        }

        private void GenerateRequest(ref DocFindRequest request)
        {
            // The request is passed by ref, so PersonId is written into the caller's request.
            int personId = Customer?.Item.FloatItemId ?? throw new Exception("customer is null");
            request.PersonId = personId;
        }

        private bool HasDateConflicts(List<ContractDto> contracts, DateTime from, DateTime until)
        {
            if (!contracts.Any())
                return false;
            // While editing, the contract's own row is left out so that it cannot conflict with
            // itself.
            foreach (var contract in contracts.Where(a => isContractEdit && editedContract is not null ? a.Item.Id != editedContract.Id : true))
            {
                // Two ranges overlap only if each starts before the other ends. Ranges that only
                // touch do not conflict: an existing contract from day 1 to day 10 and a new one
                // from day 10 to day 20 pass, because 10 < 10 is false.
                if (from < contract.Item.EndDate && until > contract.Item.StartDate)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
