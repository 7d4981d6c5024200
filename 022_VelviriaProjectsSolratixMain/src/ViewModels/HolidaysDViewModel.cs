/*
 * Backs a dialog for listing, adding and removing holidays of four kinds: Friday, Calendar, Clinic
 * and Doctor. When the dialog opens, every holiday is read once from the repository into
 * allHolidays. The visible Holidays collection is then filled by filtering that list in memory by
 * the selected kind and, for the clinic and doctor kinds, by the selected clinic or doctor.
 * SetHolidayType changes the kind and Load refills the list. Adds and removes go to the repository
 * first and then update both local lists.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Velviria.Projects.Solratix.Main.ViewModels
{
    internal class HolidaysDViewModel : BindableBase, IDialogAware
    {
        private readonly IDialogService dialogService;
        private readonly ISolratixRepo repo;

        public string Title => "مدیریت روزهای تعطیل";
        public DelegateCommand AddHolidayCommand { get; set; }
        public DelegateCommand RemoveHolidayCommand { get; set; }
        public DelegateCommand<object> SetHolidayTypeCommand { get; set; }
        public DelegateCommand LoadCommand { get; set; }

        private string fromDate = DateTime.Now.ToShortDateString();
        public string FromDate { get { return fromDate; } set { SetProperty(ref fromDate, value); } }

        private string untilDate = DateTime.Now.ToShortDateString();
        public string UntilDate { get { return untilDate; } set { SetProperty(ref untilDate, value); } }

        private string desc;
        public string Desc { get { return desc; } set { SetProperty(ref desc, value); } }

        private AkDoctors doctor;
        public AkDoctors Doctor { get { return doctor; } set { SetProperty(ref doctor, value); } }

        private AkClinics clinic;
        public AkClinics Clinic { get { return clinic; } set { SetProperty(ref clinic, value); } }

        /// <summary>
        /// In-memory copy of every holiday loaded when the dialog opens. Load only filters it and
        /// never queries the repository again, so adds and removes must keep it in step.
        /// </summary>
        private List<HolidayDto> allHolidays = new();

        public ObservableCollection<HolidayDto> Holidays { get; set; } = new();
        public ObservableCollection<AkDoctors> Doctors { get; set; } = new();
        public ObservableCollection<AkClinics> Clinics { get; set; } = new();

        private HolidayDto holiday;
        public HolidayDto Holiday
        {
            get
            {
                return holiday;
            }
            set
            {
                SetProperty(ref holiday, value);
            }
        }

        /// <summary>
        /// Kind chosen through SetHolidayTypeCommand. It decides which holidays Load shows and
        /// which kind AddHoliday stores.
        /// </summary>
        private HolidayTypes holidayType;


        public HolidaysDViewModel(IDialogService dialogService, ISolratixRepo repo)
        {
            this.dialogService = dialogService;
            this.repo = repo;
            AddHolidayCommand = new(AddHoliday);
            RemoveHolidayCommand = new(RemoveHoliday);
            SetHolidayTypeCommand = new(SetHolidayType);
            LoadCommand = new(Load);
        }

        private void Load()
        {
            // The list is cleared before the checks, so a missing clinic or doctor leaves it empty
            // instead of showing the previous selection's holidays.
            Holidays.Clear();

            if (holidayType == HolidayTypes.Clinic && Clinic == null)
            {
                dialogService.ShowMessageDialog("هشدار", "کلینیک انتخاب نشده است");
                return;

            }

            if (holidayType == HolidayTypes.Doctor && Doctor == null)
            {
                dialogService.ShowMessageDialog("هشدار", "پزشک انتخاب نشده است");
                return;
            }

            Holidays.AddRange(GetHolidays(holidayType));
        }

        /// <summary>
        /// Returns a deferred query, so Clinic.Id or Doctor.Id is read only when the caller
        /// enumerates it, which is why Load checks for null first. Any kind outside the four cases
        /// falls back to Friday holidays.
        /// </summary>
        private IEnumerable<HolidayDto> GetHolidays(HolidayTypes holidayType)
        {
            switch (holidayType)
            {
                case HolidayTypes.Friday:
                    {
                        return allHolidays.Where(a => a.Holiday.HolidayType == HolidayTypes.Friday);
                    }
                case HolidayTypes.Calendar:
                    {
                        return allHolidays.Where(a => a.Holiday.HolidayType == HolidayTypes.Calendar);
                    }
                case HolidayTypes.Clinic:
                    {
                        return allHolidays.Where(a => a.Holiday.HolidayType == HolidayTypes.Clinic && a.Holiday.ClinicId == Clinic.Id);
                    }
                case HolidayTypes.Doctor:
                    {
                        return allHolidays.Where(a => a.Holiday.HolidayType == HolidayTypes.Doctor && a.Holiday.DoctorId == Doctor.Id);

                    }
                default:
                    {
                        return allHolidays.Where(a => a.Holiday.HolidayType == HolidayTypes.Friday);
                    }
            }
        }

        /// <summary>
        /// Maps the parameter 0, 1, 2, 3 to Friday, Calendar, Clinic, Doctor. Null resets the kind
        /// to Friday, a non-numeric string makes int.Parse throw, and any other number keeps the
        /// current kind. The visible list is cleared first in every case, so Load must run to show
        /// the new kind.
        /// </summary>
        private void SetHolidayType(object obj)
        {
            Holidays.Clear();

            if (obj is null)
            {
                holidayType = HolidayTypes.Friday;
                return;
            }
            switch (int.Parse(obj.ToString()))
            {
                case 0:
                    {
                        holidayType = HolidayTypes.Friday;
                        break;
                    }
                case 1:
                    {
                        holidayType = HolidayTypes.Calendar;
                        break;
                    }
                case 2:
                    {
                        holidayType = HolidayTypes.Clinic;
                        break;
                    }
                case 3:
                    {
                        holidayType = HolidayTypes.Doctor;
                        break;
                    }

            }
        }

        private async void RemoveHoliday()
        {
            if (Holiday is null)
            {
                dialogService.ShowMessageDialog("هشدار", "هیچ تاریخی انتخاب نشده است");
                return;
            }

            // The repository delete is awaited before the local lists change, so if the delete
            // throws, both lists stay as they were.
            await repo.RemoveHoliday(Holiday.Holiday);
            // Removed from both lists so that a later Load does not bring it back.
            allHolidays.Remove(Holiday);
            Holidays.Remove(Holiday);
        }

        private async void AddHoliday()
        {
            if (holidayType == HolidayTypes.Clinic && Clinic == null)
            {
                dialogService.ShowMessageDialog("هشدار", "کلینیک انتخاب نشده است");
                return;
            }

            if (holidayType == HolidayTypes.Doctor && Doctor == null)
            {
                dialogService.ShowMessageDialog("هشدار", "پزشک انتخاب نشده است");
                return;
            }

            DateTime fromDate;
            DateTime untilDate;

            try
            {
                // Both strings are read as Persian calendar dates. If either fails to parse, the
                // add stops with a warning and nothing is written.
                fromDate = PersianDateTime.Parse(FromDate).ToDateTime();
                untilDate = PersianDateTime.Parse(UntilDate).ToDateTime();
            }
            catch (Exception)
            {
                dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نیست");
                return;
            }

            // Doctor and clinic ids come from the current selections when those are set, and are
            // null otherwise.
            AkHolidays holiday = new()
            {
                FromDate = fromDate,
                UntilDate = untilDate,
                Desc = Desc,
                HolidayType = holidayType,
                DoctorId = Doctor?.Id,
                ClinicId = Clinic?.Id,
            };

            // The entity returned by the repository replaces the local one before it is wrapped
            // and added to allHolidays. Load then reshows the current kind. Only the description
            // is cleared, so the same dates can be reused for the next add.
            holiday = await repo.InsertHoliday(holiday);
            allHolidays.Add(new() { Holiday = holiday });
            LoadCommand.Execute();
            Desc = null;
        }

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public async void OnDialogOpened(IDialogParameters parameters)
        {
            if (!ConstValues.User.IsSuperAdmin)
            {
                dialogService.ShowMessageDialog("هشدار", "شما به این بخش دسترسی ندارید");
                // The close is queued on the dispatcher instead of being raised while the dialog
                // is still opening. The loading below is skipped.
                await Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    RequestClose?.Invoke(
                       new DialogResult(ButtonResult.No));
                });
                return;
            }

            // Friday holidays are shown first. Doctors and clinics for the selectors are loaded
            // after the holiday list.
            allHolidays.AddRange(await repo.GetHolidays());
            Holidays.AddRange(GetHolidays(HolidayTypes.Friday));
            Doctors.AddRange(await repo.GetDoctors());
            Clinics.AddRange(await repo.GetClinics());
        }
    }
}
