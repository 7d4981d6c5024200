/*
 * A Prism view model that lists project groups and the projects in the selected group. It offers
 * dialogs to create, edit and remove both, and prints a report of each group's accounts. On the
 * first navigation it loads every project into allProjects and the groups into Groups. After that,
 * choosing a Group filters allProjects into Floats. Adding, editing and removing a project update
 * both Floats and allProjects, so switching groups later still shows the current data. Edits swap
 * in the returned item by Id by copying the list, clearing it and refilling it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;

namespace Velviria.Modules.Accountant.Main.ViewModels {
    internal class ProjectsViewModel : ViewModelBase, INavigationAware {
        private readonly IDialogService dialogService;
        private readonly IAccountRepository accountRepository;
        /// <summary>
        /// Holds the full project list from the repository; Floats is the subset for the current
        /// Group, so changes to one must be made to the other as well.
        /// </summary>
        private List<FloatProjects> allProjects;

        private FloatGroups group;

        public FloatGroups Group {
            get => group;
            set {
                SetProperty(ref group, value);
                // Floats is cleared before the null check, so setting Group to null leaves an
                // empty project list.
                Floats.Clear();
                if (value != null) {
                    // Rebuilt from allProjects, which is only set in OnNavigatedTo; groups are
                    // listed only after it is set. A project shows when any of
                    // its ItemGroups has this group's Id.
                    Floats.AddRange(allProjects.Where(a =>
                        a.FloatItem.ItemGroups.Any(b => b.FloatGroupId == value.Id)));
                }
            }
        }

        private FloatProjects @float;

        public FloatProjects Float {
            get => @float;
            set => SetProperty(ref @float, value);
        }

        public DelegateCommand CreateGroupCommand { get; set; }
        public DelegateCommand<FloatGroups> EditGroupCommand { get; set; }
        public DelegateCommand AddFloatCommand { get; set; }
        public DelegateCommand<FloatProjects> EditFloatCommand { get; set; }
        public DelegateCommand<FloatProjects> RemoveFloatCommand { get; set; }
        public DelegateCommand<FloatGroups> RemoveGroupCommand { get; set; }
        public DelegateCommand PrintCodingsCommand { get; set; }

        /// <summary>
        /// Holds the projects of the selected Group, rebuilt by the Group setter and kept in step
        /// with allProjects by the project commands.
        /// </summary>
        public ObservableCollection<FloatProjects> Floats { get; set; } = new ObservableCollection<FloatProjects>();

        public ObservableCollection<FloatGroups> Groups { get; set; } = new ObservableCollection<FloatGroups>();

        public ProjectsViewModel(IDialogService dialogService, IAccountRepository accountRepository) {
            Title = "پروژه ها";
            this.dialogService      = dialogService;
            this.accountRepository = accountRepository;
            CreateGroupCommand      = new DelegateCommand(CreateGroup);
            EditGroupCommand        = new DelegateCommand<FloatGroups>(EditGroup);
            AddFloatCommand         = new DelegateCommand(AddFloat);
            EditFloatCommand        = new DelegateCommand<FloatProjects>(EditFloat);
            RemoveFloatCommand      = new DelegateCommand<FloatProjects>(RemoveFloat);
            RemoveGroupCommand      = new DelegateCommand<FloatGroups>(RemoveGroup);
            PrintCodingsCommand     = new DelegateCommand(PrintCodings);
        }

        private void PrintCodings() {
            // Without groups, the method returns before the report file is loaded.
            if (!Groups.Any()) return;
            var reportPath = "Reports/FloatGroupCodingsReport.mrt";
            var report     = new StiReport();
            report.Load(reportPath);
            report.Dictionary.Variables["ReportDate"].Value = PersianDateTime.Now.ToString();
            report.Dictionary.Variables["FloatType"].Value  = "پروژه ها";
            // Each group becomes one report row, with its accounts as "Code - Desc" lines joined
            // by newlines; accounts 1101 and 1102 give "1101 - A\n1102 - B".
            report.RegBusinessObject("Items", Groups.Select(a => new {
                Name = a.Name,
                Accounts = string.Join("\n", a.GroupAccounts.Select(x => x.Account.Code + " - " + x.Account.Desc))
            }));
            report.ShowWithWpf();
        }

        private void RemoveGroup(FloatGroups obj) {
            if (obj == null) return;
            // The repository call and the removal from the list run only on Yes; any other answer
            // leaves both unchanged.
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این گروه اطمینان دارید؟", MessageButton.YesNo, r => {
                if (r.Result == ButtonResult.Yes) {
                    accountRepository.RemoveFloatGroup(obj);
                    Groups.Remove(obj);
                }
            });
        }

        private void RemoveFloat(FloatProjects obj) {
            if (obj == null) return;
            dialogService.ShowMessageDialog("هشدار", "آیا از حذف این شناور اطمینان دارید؟", MessageButton.YesNo, r => {
                if (r.Result == ButtonResult.Yes) {
                    accountRepository.RemoveFloatProject(obj);
                    Floats.Remove(obj);
                    // Also removing the project from allProjects keeps it from coming back when a
                    // group is selected again.
                    allProjects.Remove(obj);
                }
            });
        }

        private void EditFloat(FloatProjects obj) {
            if (obj == null) return;
            // Uses the same dialog as AddFloat, plus the isEdited flag and the project to edit.
            var param = new DialogParameters {
                {"isEdited", true},
                {"project", obj},
                {"groups", Groups.AsEnumerable()},
                {"projects", Floats}
            };
            dialogService.ShowDialog("AddProjectDView", param, r => {
                // The project dialog confirms with ButtonResult.Yes, while the group dialogs below
                // confirm with OK.
                if (r.Result == ButtonResult.Yes) {
                    var editedProject = r.Parameters.GetValue<FloatProjects>("project");
                    var des           = Floats.ToList();
                    // Single needs exactly one project in Floats with the edited Id and throws for
                    // none or several; the edited project takes the old one's position.
                    des[des.IndexOf(des.Single(a => a.Id == editedProject.Id))] = editedProject;
                    Floats.Clear();
                    // allProjects is rebuilt with the project of the same Id replaced, so the next
                    // Group change shows the edited version.
                    allProjects = allProjects.Select(a => a.Id == editedProject.Id ? editedProject : a).ToList();
                    Floats.AddRange(des);
                }
            });
        }

        private void AddFloat() {
            var param = new DialogParameters {
                {"groups", Groups.AsEnumerable()},
                {"projects", Floats}
            };
            dialogService.ShowDialog("AddProjectDView", param, r => {
                if (r.Result == ButtonResult.Yes) {
                    // The returned project is appended to the visible list and to allProjects.
                    Floats.Add(r.Parameters.GetValue<FloatProjects>("project"));
                    allProjects.Add(r.Parameters.GetValue<FloatProjects>("project"));
                }
            });
        }

        private void EditGroup(FloatGroups obj) {
            // Unlike the other handlers, a null group shows a warning instead of returning
            // silently.
            if (obj == null) {
                dialogService.ShowMessageDialog("هشدار", "هیچ گروهی انتخاب نشده است");
                return;
            }

            var param = new DialogParameters {
                {"personGroup", obj},
                {"isEdit", true},
                {"floatType", FloatTypes.Project}
            };
            dialogService.ShowDialog("AddPersonGroupDView", param, r => {
                if (r.Result == ButtonResult.OK) {
                    var des = Groups.ToList();
                    Groups.Clear();
                    var editedGroup = r.Parameters.GetValue<FloatGroups>("group");
                    // Replaces the group with the matching Id at its old index, then refills
                    // Groups; Single throws unless exactly one group matches.
                    des[des.IndexOf(des.Single(a => a.Id == editedGroup.Id))] = editedGroup;
                    Groups.AddRange(des);
                }
            });
        }

        private void CreateGroup() {
            var param = new DialogParameters {
                {"floatType", FloatTypes.Project}
            };
            dialogService.ShowDialog("AddPersonGroupDView", param, r => {
                if (r.Result == ButtonResult.OK) {
                    // The new group returned by the dialog is appended to Groups.
                    Groups.Add(r.Parameters.GetValue<FloatGroups>("group"));
                }
            });
        }

        public override bool IsRepeat => true;

        /// <summary>
        /// Returning true lets Prism reuse this instance on every navigation to the view, which is
        /// why isLoaded and the loaded lists persist.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext) {
        }

        /// <summary>
        /// Guards the one-time load in OnNavigatedTo; after it is set, later navigations keep the
        /// in-memory lists.
        /// </summary>
        private bool isLoaded = false;

        public async void OnNavigatedTo(NavigationContext navigationContext) {
            if (!isLoaded) {
                Groups.Clear();
                // Projects are awaited before groups are added, so allProjects exists once a group
                // can be chosen.
                allProjects = (await accountRepository.GetProjects()).ToList();
                Groups.AddRange(await accountRepository.GetFloatGroupsAsync(FloatTypes.Project));
                isLoaded    = true;
            }
        }
    }
}
