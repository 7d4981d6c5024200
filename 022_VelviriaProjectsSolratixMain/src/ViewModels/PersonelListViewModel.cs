/*
 * Lists personnel and lets a user add or edit them through the "AddPersonelDView" dialog, which
 * hands the entity back under the "personel" key. The list loads from the repository once, on the
 * first navigation by a super admin. After that, adds and edits only change the local collection
 * and do not reload it.
 */
namespace Velviria.Projects.Solratix.Main.ViewModels;

using Velviria.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Velviria.Projects.Solratix.Main.Views;

using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;

using System;
using System.Collections.ObjectModel;

internal class PersonelListViewModel : ViewModelBase, INavigationAware
{
	public DelegateCommand AddPersonCommand { get; set; }
	public DelegateCommand EditPersonCommand { get; set; }
	public ObservableCollection<PersonelDto> Personel { get; set; } = new ObservableCollection<PersonelDto>();

	private PersonelDto person;
	public PersonelDto Person
	{
		get => person;
		set => SetProperty(ref person, value);
	}

	private readonly ISolratixRepo repo;
	private readonly IDialogService dialogService;
	private readonly IEventAggregator eventAggregator;
	/// <summary>
	/// IsNavigationTarget always returns true, so Prism reuses this instance. This flag stops a
	/// reload and duplicate rows each time the view is navigated back to.
	/// </summary>
	private bool isLoaded;

	public PersonelListViewModel(ISolratixRepo repo, IDialogService dialogService, IEventAggregator eventAggregator)
	{
		this.repo = repo;
		this.dialogService = dialogService;
		this.eventAggregator = eventAggregator;

		AddPersonCommand = new DelegateCommand(AddPerson);
		EditPersonCommand = new DelegateCommand(EditPerson);
		Title = "مدیریت پرسنل";
	}

	private void EditPerson()
	{
		if (Person is null)
		{
			dialogService.ShowMessageDialog("هشدار", "هیچ پرسنلی انتخاب نشده است");
			return;
		}
		// The edit dialog gets the wrapped entity under the same key it uses to return the result.
		var p = new DialogParameters
		{
			{ "personel", Person.Person }
		};
		dialogService.ShowDialog("AddPersonelDView", p, r =>
		{
			if (r.Result == ButtonResult.OK)
			{
				var newModel = new PersonelDto
				{
					Person = r.Parameters.GetValue<AkPersonels>("personel")
				};
				// The selected DTO and a fresh wrapper around the returned entity are passed to
				// NotifyItemUpdated. The old DTO is not modified here.
				Personel.NotifyItemUpdated(Person, newModel);
			}
		});
	}

	private void AddPerson()
	{
		// No parameters are passed, so the dialog opens for a new person. On OK the returned
		// entity is appended to the list without a reload.
		dialogService.ShowDialog("AddPersonelDView", r =>
		{
			if (r.Result == ButtonResult.OK)
			{
				var personel = r.Parameters.GetValue<AkPersonels>("personel");
				var newModel = new PersonelDto
				{
					Person = personel
				};
				Personel.Add(newModel);
			}
		});
	}

	public bool IsNavigationTarget(NavigationContext navigationContext)
	{
		return true;
	}

	public void OnNavigatedFrom(NavigationContext navigationContext)
	{
	}

	public async void OnNavigatedTo(NavigationContext navigationContext)
	{
		if (isLoaded)
		{
			return;
		}
		// A denied user leaves isLoaded false, so the check and the warning repeat on every
		// navigation.
		if (!ConstValues.User.IsSuperAdmin)
		{
			dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
			eventAggregator.GetEvent<CloseActiveTabEvent>().Publish(nameof(PersonelListView));
			return;
		}
		Personel.AddRange(await repo.GetPersonel());
		// The flag is set only after the await completes, so a failed load leaves it false and
		// allows a retry on the next navigation.
		isLoaded = true;
	}
}
