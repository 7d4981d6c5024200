/*
 * Manages a list of persons organised into float groups, using dialogs for every change. On the
 * first navigation it loads the groups, all persons and the provinces. It keeps the full person
 * list in allPersons and shows a copy of it in the bound Persons collection. Choosing a group
 * refills Persons with that group's members. After a dialog confirms a change, the local
 * collections are updated in place rather than reloaded. The isLoaded flag blocks the add and edit
 * commands until loading has finished.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Modules.Accountant.Data.Models;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    internal class PersonsViewModel : ViewModelBase, INavigationAware
    {

        private readonly IDialogService dialogService;
        private readonly IAccountRepository accountRepository;
        private readonly ISharedUserService userService;
        /// <summary>
        /// True when the selected group's corporate type is Person; only the PersonGroup setter
        /// updates it.
        /// </summary>
        bool isPersonel;
        private FloatGroups personGroup;
        private PersonDto person;
        /// <summary>
        /// Set only at the very end of OnNavigatedTo, so it also marks that allPersons and
        /// proviences are filled.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Full unfiltered person list, null until the first load; Persons is always rebuilt from
        /// it, so removals must touch both.
        /// </summary>
        private List<PersonDto>? allPersons;
        public bool IsPersonel
        {
            get { return isPersonel; }
            set { SetProperty(ref isPersonel, value); }
        }
        public FloatGroups PersonGroup
        {
            get { return personGroup; }
            set
            {
                SetProperty(ref personGroup, value);
                // Persons is cleared even when the new value is null, so clearing the selection
                // leaves the grid empty instead of showing all persons again.
                Persons.Clear();

                if (value != null && allPersons != null)

                {
                    // A person matches when any of its groups has the selected Id, so a person in
                    // groups 3 and 7 appears under both.
                    Persons.AddRange(allPersons.Where(a=> a.Groups.Any(b=>b.Id==value.Id)));
                    // Only updated for a non-null group; with a null selection IsPersonel keeps
                    // its previous value.
                    IsPersonel = value.CorporateType == CorporateTypes.Person;
                }

            }
        }

        /// <summary>
        /// Passed to the column selector dialog; only ActiveColumns is replaced when that dialog
        /// returns Yes.
        /// </summary>
        public Columns AllColumns { get; set; }
        public Columns ActiveColumns { get; set; }
        public PersonDto Person
        {
            get { return person; }
            set { SetProperty(ref person, value); }

        }

        /// <summary>
        /// Filled once in OnNavigatedTo and handed to the add and edit person dialogs.
        /// </summary>
        List<MainProviences> proviences = new();
        public ObservableCollection<PersonDto> Persons { get; set; } = new ObservableCollection<PersonDto>();
        public ObservableCollection<FloatGroups> PersonGroups { get; set; } = new ObservableCollection<FloatGroups>();
        public DelegateCommand? CreateGroupCommand { get; set; }
        public DelegateCommand<FloatGroups>? EditGroupCommand { get; set; }
        public DelegateCommand<FloatGroups>? RemoveGroupCommand { get; set; }
        public DelegateCommand? AddPersonCommand { get; set; }
        public DelegateCommand<PersonDto>? EditPersonCommand { get; set; }
        public DelegateCommand<PersonDto>? RemoveCommand { get; set; }
        public DelegateCommand<PersonDto>? ShowContractsCommand { get; set; }
        public DelegateCommand? PrintCodingsCommand { get; set; }
        public DelegateCommand? GridSettingCommand { get; set; }
        public DelegateCommand? GridExportCommand { get; set; }
        public PersonsViewModel(IDialogService dialogService, IAccountRepository accountRepository, ISharedUserService userService)
        {
            Title = "اشخاص";
            CreateGroupCommand = new DelegateCommand(CreateGroup);
            EditGroupCommand = new DelegateCommand<FloatGroups>(EditGroup);
            AddPersonCommand = new DelegateCommand(AddPerson);
            EditPersonCommand = new DelegateCommand<PersonDto>(EditPerson);
            RemoveCommand = new DelegateCommand<PersonDto>(Remove);
            RemoveGroupCommand = new DelegateCommand<FloatGroups>(RemoveGroup);
            ShowContractsCommand = new DelegateCommand<PersonDto>(ShowContracts);
            PrintCodingsCommand = new DelegateCommand(PrintCodings);
            GridSettingCommand = new DelegateCommand(GridSetting);
            GridExportCommand = new DelegateCommand(GridExport);
            this.dialogService = dialogService;
            this.accountRepository = accountRepository;
            this.userService = userService;
        }

        private void GridExport()
        {
            // No property has this name, so the notification serves only as a signal to whatever
            // handles PropertyChanged.
            RaisePropertyChanged("ExportGrid");
        }

        private void GridSetting()
        {
            var param = new DialogParameters()
            {
                { "title", "لیست اشخاص" },
                {"allColumns", AllColumns },
                {"activeColumns", ActiveColumns },

            };
            dialogService.ShowDialog("GridColumnSelectorDView", param, r =>
            {
                // Any result other than Yes leaves ActiveColumns unchanged and raises no signal.
                if (r.Result == ButtonResult.Yes)
                {
                    ActiveColumns = r.Parameters.GetValue<Columns>("activeColumns");
                    // Another signal name rather than a property, raised after the new column set
                    // has been stored.
                    RaisePropertyChanged("ActiveColumnsChanged");

                }
            });
           
        }

        private void PrintCodings()
        {
            // With no groups loaded, nothing is printed and no message is shown.
            if (!PersonGroups.Any()) return;
            var resourcePath = @"Reports/FloatGroupCodingsReport.mrt";
            StiReport report = new StiReport();
            report.Load(resourcePath);

            report.Dictionary.Variables["ReportDate"].Value = PersianDateTime.Now.ToString();
            report.Dictionary.Variables["FloatType"].Value = "اشخاص";
            // Each group becomes one report row; a group with accounts 101 and 205 gets an
            // Accounts text of two lines, "101 - desc" and "205 - desc".
            report.RegBusinessObject("Items", PersonGroups.Select(a=> new {
                Name = a.Name, 
                Accounts = string.Join("\n", a.GroupAccounts.Select(x=>x.Account.Code +" - "+x.Account.Desc))
            }).ToList());
            report.ShowWithWpf();
        }

        private async void ShowContracts(PersonDto? obj)
        {
            if (obj == null) return;
            // The full person entity is fetched by FloatItemId because the dialog needs its
            // personnel records, which the DTO does not carry.
            var person = await accountRepository.GetPerson(obj.FloatItemId);
            // A person without personnel records has no contracts; the dialog works on the
            // person's first record.
            if (person.Personels == null || !person.Personels.Any())
            {
                dialogService.ShowMessageDialog("هشدار", "اطلاعات پرسنلی وارد نشده است");
                return;
            }

            var param = new DialogParameters()
            {
               { "person", person }
            };
            // The callback is empty, so nothing in this list is refreshed after the contracts
            // dialog closes.
            dialogService.ShowDialog("PersonelContractDView", param, rs =>
            {

            });
        }

        private void RemoveGroup(FloatGroups? obj)
        {
            if (obj == null) return;
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این گروه اطمینان دارید؟", MessageDialogTypes.YesNo, async r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // A group referenced by any document is kept, and the user is told why.
                    if (await accountRepository.IsFloatGroupUsedInDocs(obj.Id))
                    {
                        dialogService.ShowMessageDialog("هشدار", "این گروه شناور در اسناد استفاده شده است و نمی تواند حذف شود");
                        return;
                    };

                    accountRepository.RemoveFloatGroup(obj);
                    // Only the group list is updated; the persons' Groups lists still reference
                    // the removed group.
                    PersonGroups.Remove(obj);
                }
            });
        }
        private async void Remove(PersonDto? obj)
        {
            if (obj == null) return;
            // The entity is fetched before confirmation because RemovePerson takes the entity,
            // while the DTO is what the collections hold.
            var person = await accountRepository.GetPerson(obj.FloatItemId);
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این شخص اطمینان دارید؟", MessageDialogTypes.YesNo, async r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    if (await accountRepository.IsFloatItemUsedInDocs(obj.FloatItemId))
                    {
                        dialogService.ShowMessageDialog("هشدار", "این شناور در اسناد استفاده شده است و نمی تواند حذف شود");
                        return;
                    };

                    accountRepository.RemovePerson(person);
                    Persons.Remove(obj);
                    // Removing the DTO from allPersons as well keeps it from reappearing when
                    // another group is selected.
                    allPersons?.Remove(obj);
                }
            });
        }
        private async void EditPerson(PersonDto? obj)
        {
            if (!isLoaded)
            {
                dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات، لطفا کمی صبر کنید");
                return;
            }
            if (obj == null) return;
            // The dialog gets the full entity, the group list, the currently visible Persons and
            // the provinces.
            var person = await accountRepository.GetPerson(obj.FloatItemId);
            var groupEditParams = new DialogParameters()
            {
                { "isEdited", true },
                { "person", person },
                { "groups", PersonGroups.AsEnumerable() },
                { "persons", Persons },
                { "proviences", proviences }
            };
            dialogService.ShowDialog("AddPersonDView", groupEditParams, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    var editedPerson = r.Parameters.GetValue<FloatPersons>("person");

                    // Matching by Id works because DTO Id holds the entity's Id, as in the
                    // AddPerson mapping.
                    var item = allPersons.First(a => a.Id == editedPerson.Id);
                    item.Address = editedPerson.Address;
                    item.Phone = editedPerson.Phone;
                    item.Mobile = editedPerson.Mobile;
                    item.Province = editedPerson.Provience?.Name;
                    item.City = editedPerson.City?.Name;
                    // Group membership is rebuilt from the item's group links; Persons is not
                    // re-filtered, so a person moved out of the selected group stays visible until
                    // the group is selected again.
                    item.Groups = editedPerson.FloatItem?.ItemGroups?.Select(a=>a.FloatGroup).ToList();
                    item.NationalCode = editedPerson.NationalCode;
                    item.Name = editedPerson.FloatItem?.Name;
                    // The fields are copied onto the existing DTO instance, so this notification
                    // is what makes the grid redraw the row.
                    Persons.NotifyItemUpdated(item, item);
                }
            });
        }
        private void AddPerson()
        {
            if (!isLoaded)
            {
                dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات، لطفا کمی صبر کنید");
                return;
            }
            var groupEditParams = new DialogParameters()
            {
                {"groups", PersonGroups.AsEnumerable() },
                { "persons", Persons },
                { "proviences", proviences }
            };
            dialogService.ShowDialog("AddPersonDView", groupEditParams, r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    var person = r.Parameters.GetValue<FloatPersons>("person");
                    // Uses the same entity-to-DTO mapping as EditPerson, plus FloatItemId and UId,
                    // which the edit path leaves unchanged.
                    var personDto = new PersonDto()
                    {
                        Address = person.Address,
                        Name = person.FloatItem?.Name,
                        NationalCode = person.NationalCode,
                        City = person.City?.Name,
                        FloatItemId = person.FloatItemId,
                        Id = person.Id,
                        Mobile = person.Mobile,
                        UId = person.UId,
                        Province = person.Provience?.Name,
                        Phone = person.Phone,
                        Groups = person?.FloatItem?.ItemGroups?.Select(a => a.FloatGroup).ToList(),
                    };

                    // Added to the visible list whether or not it belongs to the selected group.
                    Persons.Add(personDto);
                    allPersons.Add(personDto);
                }
            });
        }
        private void EditGroup(FloatGroups? obj)
        {
            if (!isLoaded)
            {
                dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات، لطفا کمی صبر کنید");
                return;
            }
            if (obj == null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ گروهی انتخاب نشده است");
                return;
            }
            var groupEditParams = new DialogParameters()
            {
                {"personGroup", obj },
                {"isEdit", true },
                {"floatType", FloatTypes.Person },
            };
            dialogService.ShowDialog("AddPersonGroupDView", groupEditParams, r =>
            {
                // The group dialog reports success with OK, while the person dialogs use Yes.
                if (r.Result == ButtonResult.OK)
                {
                    var items = PersonGroups.ToList();
                    PersonGroups.Clear();
                    var editedGroup = r.Parameters.GetValue<FloatGroups>("group");
                    // Single requires exactly one group with the edited Id; for groups [A, B, C]
                    // with B edited, the list becomes [A, B', C] and keeps its order.
                    items[items.IndexOf(items.Single(a => a.Id == editedGroup.Id))] = editedGroup;

                    // The list is cleared and refilled so the bound collection shows the new
                    // instance at the same position.
                    PersonGroups.AddRange(items);
                }
            });
        }



        private void CreateGroup()
        {
            if (!isLoaded)
            {
                dialogService.ShowMessageDialog("هشدار", "در حال انجام عملیات، لطفا کمی صبر کنید");
                return;
            }
            var param = new DialogParameters()
            {
                {"floatType", FloatTypes.Person },
            };
            dialogService.ShowDialog("AddPersonGroupDView", param, r =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    // New groups are appended to the end of the list.
                    PersonGroups.Add(r.Parameters.GetValue<FloatGroups>("group"));
                }
            });
        }


        #region Navigation Events
        public override bool IsRepeat => true;

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so navigating here again reuses this instance and its cached data.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Data loads only once; later navigations keep the cached lists, so changes made
            // elsewhere are not picked up.
            if (!isLoaded)
            {
                PersonGroups.Clear();
                PersonGroups.AddRange(await accountRepository.GetFloatGroupsAsync(FloatTypes.Person));

                var items = await accountRepository.GetPersonList();
                allPersons = items.ToList();

                // Provinces are appended; the isLoaded guard is what stops them being added twice.
                proviences.AddRange(await userService.GetAllProviences());
                Persons.AddRange(allPersons);
                // Set last, so the commands stay blocked until every load has finished; if any
                // await throws, it stays false.
                isLoaded = true;
            }
        }
        #endregion


    }
}
