/*
 * Filter dialog for accounting documents. When it opens, it fills the user, person-group and
 * person lists from the services. Filter turns the entered fields into a DocFindRequest and closes
 * with Yes, passing the request under "filter". ClearFilters closes with No and passes no
 * parameters.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.User.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Accountant.Data.Service.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;

namespace Velviria.Modules.Accountant.Main.ViewModels
{
    internal class DocFilterDViewModel : ViewModelBase, IDialogAware
    {
        private readonly IEventAggregator eventAggregator;
        private readonly ISharedUserService userService;
        private readonly IFloatService floatService;
        private FloatGroups personGroup;
        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public string From { get; set; } = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
        public string Until { get; set; } = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();
        public bool JustTempDocs { get; set; }
        public string DocSubject { get; set; }
        public string Desc { get; set; }
        public int? FromNum { get; set; }
        public int? UntilNum { get; set; }
        public MainUsers User { get; set; }
        /// <summary>
        /// Each DocCats value is wrapped as an anonymous object with its description for display
        /// and the enum for Value; Filter reads it back through dynamic.
        /// </summary>
        public IEnumerable<object> Cats { get; set; } = Enum.GetValues(typeof(DocCats)).Cast<DocCats>()
            .Select(a => new
            {
                Display = a.GetDescription(),
                Value = a
            } as object);
        /// <summary>
        /// Holds the selected entry from Cats, or null when no category is chosen.
        /// </summary>
        public object Cat { get; set; }
        public FloatGroups PersonGroup
        {
            get => personGroup;
            set => SetProperty(ref personGroup, value);
        }
        public FloatItems Person { get; set; }
        public DelegateCommand ClearFiltersCommand { get; set; }
        public DelegateCommand FilterCommand { get; set; }
        public ObservableCollection<MainUsers> Users { get; set; } = new ObservableCollection<MainUsers>();
        public ObservableCollection<FloatGroups> PersonGroups { get; set; } = new ObservableCollection<FloatGroups>();
        public ObservableCollection<FloatItems> Persons { get; set; } = new ObservableCollection<FloatItems>();

        /// <summary>
        /// Full person list loaded when the dialog opens; Persons starts with the same items.
        /// </summary>
        private List<FloatItems> allPersons = new ();
        public override bool IsRepeat => true;

        public DocFilterDViewModel(
            IEventAggregator eventAggregator,
            ISharedUserService userService,
            IFloatService floatService)
        {
            FilterCommand = new DelegateCommand(Filter);
            ClearFiltersCommand = new DelegateCommand(ClearFilters);

            this.eventAggregator = eventAggregator;
            this.userService = userService;
            this.floatService = floatService;
        }

        private void ClearFilters()
        {
            RequestClose?.Invoke(new DialogResult(ButtonResult.No));
        }

        private void Filter()
        {
            // Empty strings become null, so those criteria are left out. For example, an empty
            // Desc gives Query null, and an empty Until gives an open upper date bound.
            var filter = new DocFindRequest()
            {
                Query = string.IsNullOrEmpty(Desc) ? null : Desc,
                From = string.IsNullOrEmpty(From) ? null : PersianDateTime.Parse(From).ToDateTime(),
                Until = string.IsNullOrEmpty(Until) ? null : PersianDateTime.Parse(Until).ToDateTime(),
                FromNum = FromNum,
                UntilNum = UntilNum,
                Cat = ((dynamic)Cat)?.Value,
                UserId = User?.Id,
                PersonGroupId = PersonGroup?.Id,
                PersonId = Person?.Id,
                DocSubject = DocSubject,
                JustTempDocs = JustTempDocs,
            };
            var p = new DialogParameters();
            p.Add("filter", filter);

            // Yes carries the filter to the caller; ClearFilters uses No instead.
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes, p));
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // The user list is filled by waiting synchronously on the service task, and the person
            // data comes from synchronous float-service calls filtered to person floats.
            Users.AddRange(userService.GetUsers().Result);
            PersonGroups.AddRange(floatService.GetFloatGroups(FloatTypes.Person));
            allPersons.AddRange(floatService.GetFloatItems(FloatTypes.Person));
            Persons.AddRange(allPersons);
        }
    }
}
