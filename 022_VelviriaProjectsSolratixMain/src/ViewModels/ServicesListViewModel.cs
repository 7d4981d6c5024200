/*
 * Backs a screen for managing service sections and the services inside them. It loads sections
 * with their services from ISolratixRepo and lets the user pick a section to list its services. A
 * single form either inserts a new service or updates the one chosen for editing. Selecting a
 * Section refills Services, and choosing a Category sets IsSkinSection. Components are built up in
 * ServiceComponents from a product, warehouse and amount before submit. Each write goes through
 * repo and is followed by InitSections, which rebuilds the lists and clears the selection.
 */
using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Dtos.Common;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Models.Enums.Entities;

namespace Velviria.Projects.Solratix.Main.ViewModels;

class ServicesListViewModel : ViewModelBase, INavigationAware
{
    #region Fields
    private string name;
    private readonly ISolratixRepo repo;
    private readonly IDialogService dialogService;
    private readonly IEventAggregator eventAggregator;
    private readonly ISharedTradeServices tradeService;
    private bool isEdit = false;
    private ServiceDto service;
    /// <summary>
    /// The DTO that Submit mutates and saves while IsEdit is true. EditService sets it, and unlike
    /// Service it is not cleared by InitSections or Cancel.
    /// </summary>
    private ServiceDto editingService;
    private int uid;
    private string sectionName;
    private decimal basePrice = 0;
    /// <summary>
    /// Set only after a super admin's first complete load, so later navigations to the reused
    /// instance skip the load.
    /// </summary>
    private bool isLoaded = false;
    private bool isSkinSection;
    private TrWarehouses warehouse;
    private TrProducts product;
    private string unit;
    private decimal amount;
    private SectionDto section;
    private EnumModel<AkCategories> category;
    private bool isSectionEdit;
    private string subject = "تعریف خدمت جدید";
    #endregion

    #region Properties
    public bool IsSkinSection
    {
        get => isSkinSection;
        set => SetProperty(ref isSkinSection, value);
    }
    public bool IsSectionEdit
    {
        get => isSectionEdit;
        set => SetProperty(ref isSectionEdit, value);
    }
    public EnumModel<AkCategories> Category
    {
        get => category;
        set
        {
            SetProperty(ref category, value);

            // Recomputed on every assignment, so resetting Category to null or default also turns
            // IsSkinSection off.
            IsSkinSection = value != null && value.Value == AkCategories.SkinSection;
        }
    }
    public SectionDto Section
    {
        get => section;
        set
        {
            SetProperty(ref section, value);

            // Services mirrors the selected section only; a null section, as set by InitSections,
            // leaves it empty.
            Services.Clear();

            if(value?.Services != null)
                Services.AddRange(value.Services);
        }
    }
    public decimal Amount
    {
        get => amount;
        set => SetProperty(ref amount, value);
    }
    public string Unit
    {
        get => unit;
        set => SetProperty(ref unit, value);
    }
    public TrWarehouses Warehouse
    {
        get => warehouse;
        set => SetProperty(ref warehouse, value);
    }
    public TrProducts Product
    {
        get => product;
        set
        {
            SetProperty(ref product, value);

            // Cleared first so a null product, as set after AddComponent, leaves no stale unit;
            // otherwise the unit shown is the product's base unit name.
            Unit = null;

            if(value != null)
                Unit = value.BaseUnit.Name;
        }
    }
    public decimal BasePrice
    {
        get => basePrice;
        set => SetProperty(ref basePrice, value);
    }
    public int UId
    {
        get => uid;
        set => SetProperty(ref uid, value);
    }
    public string SectionName
    {
        get => sectionName;
        set => SetProperty(ref sectionName, value);
    }
    public ServiceDto Service
    {
        get => service;
        set => SetProperty(ref service, value);
    }
    public bool IsEdit
    {
        get => isEdit;
        set => SetProperty(ref isEdit, value);
    }
    public string Name
    {
        get => name;
        set => SetProperty(ref name, value);
    }
    public string Subject
    {
        get => subject;
        set => SetProperty(ref subject, value);
    }
    #endregion

    #region Collections
    public ObservableCollection<SectionDto> Sections { get; set; } = new();
    public ObservableCollection<ServiceDto> Services { get; set; } = new();
    public ObservableCollection<TrWarehouses> Warehouses { get; set; } = new();
    public ObservableCollection<TrProducts> Products { get; set; } = new();
    public ObservableCollection<ServiceComponentDto> ServiceComponents { get; set; } = new();
    /// <summary>
    /// EditSection, EditService and Submit assign Category from these instances via First, which
    /// lets EditService compare categories by reference.
    /// </summary>
    public List<EnumModel<AkCategories>> Categories { get; set; } = EnumModel<AkCategories>.Items;
    #endregion

    #region Commands
    public DelegateCommand SubmitServiceCommand { get; set; }
    public DelegateCommand<ServiceDto> EditServiceCommand { get; set; }
    public DelegateCommand CancelEditServiceCommand { get; set; }
    public DelegateCommand AddComponentCommand { get; set; }
    public DelegateCommand RemoveServiceCommand { get; set; }
    public DelegateCommand SubmitEditSectionCommand { get; set; }
    public DelegateCommand<SectionDto> RemoveSectionCommand { get; set; }
    public DelegateCommand<SectionDto> EditSectionCommand { get; set; }
    public DelegateCommand CancelEditSectionCommand { get; set; }
    #endregion

    #region Constructor
    public ServicesListViewModel(ISolratixRepo repo, IDialogService dialogService, IEventAggregator eventAggregator, ISharedTradeServices tradeService)
    {
        this.repo = repo;
        this.dialogService = dialogService;
        this.eventAggregator = eventAggregator;
        this.tradeService = tradeService;

        // Commands
        SubmitServiceCommand = new DelegateCommand(Submit);
        CancelEditServiceCommand = new DelegateCommand(Cancel);
        EditServiceCommand = new DelegateCommand<ServiceDto>(EditService);
        AddComponentCommand = new DelegateCommand(AddComponent);
        RemoveServiceCommand = new DelegateCommand(RemoveService);
        SubmitEditSectionCommand = new DelegateCommand(SubmitEditSection);
        RemoveSectionCommand = new DelegateCommand<SectionDto>(RemoveSection);
        EditSectionCommand = new DelegateCommand<SectionDto>(EditSection);
        CancelEditSectionCommand = new DelegateCommand(CancelEditSection);

        Title = "مدیریت خدمات";
    }

    private void CancelEditSection()
    {
        IsSectionEdit = false;
        SectionName = string.Empty;
        Category = default;
    }
    /// <summary>
    /// Only loads the name and category into the form. SubmitEditSection later saves the selected
    /// Section property, not this parameter. First throws if the section's category has no matching
    /// item.
    /// </summary>
    private void EditSection(SectionDto section)
    {
        if (section == null)
            return;

        SectionName = section.Name;
        IsSectionEdit = true;
        Category = Categories.First(a => a.Value == section.Section.Category);
    }
    private void RemoveSection(SectionDto section)
    {
        // The check and the delete both act on the section passed in as the parameter.
        if (section == null)
            return;

        // A section that still holds services is refused before any confirmation is asked.
        if(section.Services != null && section.Services.Any())
        {
            dialogService.ShowMessageDialog("هشدار", "بخش های دارای سرویس نمی توانند حذف شوند");
            return;
        }

        // The delete runs in the dialog callback, only on Yes, and the lists are then rebuilt from
        // the repo.
        dialogService.ShowMessageDialog("هشدار", "از حذف این بخش اطمینان دارید؟", async r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                await repo.RemoveSection(section.Section);

                await InitSections();
            }
        }, yesNoButtonType: true);
    }
    private async void SubmitEditSection()
    {
        if (Section == null)
            return;

        // Section editing is blocked while a service edit is in progress.
        if (IsEdit)
            return;

        if(Category == null)
        {
            dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات خواسته شده را وارد کنید");
            return;
        }

        // Update Section
        Section.Section.Category = Category.Value;
        Section.Section = await repo.UpdateSection(Section.Section);

        IsSectionEdit = false;

        Category = null;
        SectionName = string.Empty;

        // InitSections clears Section, so the selection is dropped after each update.
        await InitSections();
    }
    private async void RemoveService()
    {
        if(Service == null)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ خدمتی انتخاب نشده است");
            return;
        }

        // Services already used cannot be removed, and this is checked before asking for
        // confirmation.
        if (await repo.HasAnyServiceUsed(Service.Service.Id))
        {
            dialogService.ShowMessageDialog("هشدار", "امکان حذف خدمت هایی که قبلا استفاده شده اند وجود ندارد");
            return;
        }

        dialogService.ShowMessageDialog("هشدار", "آیا از حذف این خدمت اطمینان دارید؟", async r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                await repo.RemoveService(Service.Service);
                // Removed from both the section's own list (by reference) and the displayed
                // Services, so the two stay in step without a reload from the repo.
                if (Section?.Services != null)
                    Section.Services = Section.Services.Where(a => a != Service).ToList();
                Services.Remove(Service);
                Service = null;
            }
        }, yesNoButtonType: true);
    }

    private void AddComponent()
    {
        // A component needs a warehouse, a product and a positive amount; zero or negative amounts
        // are rejected.
        if (Warehouse == null || Product == null || Amount <= 0)
        {
            dialogService.ShowMessageDialog("هشدار", "لطفا مقادیر خواسته شده را تکمیل کنید");
            return;
        }

        // Row numbers are 1-based and follow insertion order, e.g. the third component added gets
        // row 3.
        ServiceComponents.Add(new(ServiceComponents.Count + 1, new()
        {
            Product = Product,
            Warehouse = Warehouse,
            Amount = Amount,
            ProductId = Product.Id,
            WarehouseId = Warehouse.Id
        }));

        // Initialize
        Product = null;
        Warehouse = null;
        Amount = 0;
    }
    private async void Cancel()
    {
        Name = null;
        Subject = "تعریف خدمت جدید";
        SectionName = null;
        BasePrice = 0;
        // The next UId is fetched from the repo. With IsEdit false, a following Submit inserts
        // rather than updates.
        UId = await repo.GetLatestServiceUId();
        Category = null;
        ServiceComponents.Clear();

        IsEdit = false;
    }
    private void EditService(ServiceDto service)
    {
        if(service == null)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ خدمتی انتخاب نشده است");
            return;
        }

        // The instance is looked up in Services by entity Id, so a Section containing this service
        // must be selected or First throws. SectionName is also read from that selected Section.
        Service = Services.First(a => a.Service.Id == service.Service.Id);
        editingService = Service;
        Name = service.Service.Name;
        SectionName = Section.Section.Name;
        Category = Categories.First(a => a.Value == service.Service.Section.Category);
        UId = service.Service.UId;
        BasePrice = service.Service.BasePrice;
        ServiceComponents.Clear();

        // Components are loaded only for skin-section services. For other categories the list
        // stays empty, and a later Submit saves that empty list.
        if (Category == Categories.First(a => a.Value == AkCategories.SkinSection))
            ServiceComponents.AddRange(Service.Service.ServiceComponents.Select((a, i) => new ServiceComponentDto(i + 1, a)));

        Subject = "ویرایش خدمت";
        IsEdit = true;
    }
    private async void Submit()
    {
        // Both name and section name are required; an empty string counts as missing, but
        // whitespace alone does not.
        if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(SectionName))
        {
            dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات مورد نظر را وارد کنید");
            return;
        }

        // Section names are matched after trimming and by exact, case-sensitive equality, e.g. "
        // Skin " matches an existing "Skin". An unmatched name creates a new section, which is the
        // only case where Category is required.
        if (!Sections.Any(a => a.Section.Name == SectionName.Trim()))
        {
            if (Category == null)
            {
                dialogService.ShowMessageDialog("هشدار", "لطفا اطلاعات مورد نظر را وارد کنید");
                return;
            }

            var newSection = await repo.InsertSection(new()
            {
                Name = SectionName.Trim(),
                Category = Category.Value,
            });

            Sections.Add(new()
            {
                Section = newSection
            });
        }

        var section = Sections.First(a => a.Section.Name == SectionName.Trim());
        // Category is overwritten with the found section's category, so for an existing section
        // the category picked in the form does not affect the save.
        Category = Categories.First(a => a.Value == section.Section.Category);

        // A new service takes the UId shown in the form. An edit keeps the entity's UId and
        // changes name, section, price and components in place on editingService before saving.
        if (!IsEdit)
        {
            var newService = new AkServices()
            {
                Name = Name,
                UId = UId,
                Section = section.Section,
                BasePrice = BasePrice,
                ServiceComponents = ServiceComponents.Select(a => a.Component).ToList()
            };

            newService = await repo.InsertService(newService);
        }
        else
        {
            editingService.Service.Name = Name;
            editingService.Service.Section = section.Section;
            editingService.Service.BasePrice = BasePrice;
            editingService.Service.ServiceComponents = ServiceComponents.Select(a => a.Component).ToList();

            await repo.UpdateService(editingService.Service);
        }

        // The form is reset and a fresh UId fetched before InitSections rebuilds the lists and
        // clears the selection.
        Name = null;
        SectionName = null;
        BasePrice = 0;
        Category = null;
        UId = await repo.GetLatestServiceUId();
        ServiceComponents.Clear();

        await InitSections();

        Subject = "تعریف خدمت جدید";
        IsEdit = false;
    }
    #endregion

    #region Navigation
    public override bool IsRepeat => false;
    /// <summary>
    /// Returning true lets the region reuse this instance, which is why isLoaded guards the
    /// one-time load.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }
    public void OnNavigatedFrom(NavigationContext navigationContext) { }
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (isLoaded)
            return;

        // Products and warehouses are fetched before the access check, so they are requested even
        // for users who are then turned away.
        Products.AddRange(await tradeService.GetSimpleProducts());
        Warehouses.AddRange((await tradeService.GetWarehouses()).Result);

        // A user who is not a super admin gets a warning, and the tab is closed via
        // CloseActiveTabEvent. isLoaded stays false, so the next navigation runs the load again.
        if (!ConstValues.User.IsSuperAdmin)
        {
            dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
            eventAggregator.GetEvent<CloseActiveTabEvent>().Publish("ServicesListView");
            return;
        }

        await InitSections();

        UId = await repo.GetLatestServiceUId();

        isLoaded = true;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Rebuilds Sections from GetFullSections, with 1-based Row numbers per section and per service
    /// within each section. A section whose Services is null gets a null list, which the Section
    /// setter treats as no services. Setting Section to null also empties Services.
    /// </summary>
    private async Task InitSections()
    {
        Sections.Clear();
        Services.Clear();

        Section = null;
        Service = null;

        var sections = await repo.GetFullSections();

        Sections.AddRange(sections.Select((a, i) => new SectionDto
        {
            Section = a,
            Row = i + 1,
            Services = a.Services == null ? null : a.Services.Select((x, z) => new ServiceDto
            {
                Row = z + 1,
                Service = x
            }).ToList()
        }));
    }
    #endregion
}
