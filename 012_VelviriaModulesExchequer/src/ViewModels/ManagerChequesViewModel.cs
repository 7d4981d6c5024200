/*
 * Backs a cheque-management screen that loads cheques for a Persian date range and sorts them into
 * four grid lists, Receive, Jaryan, Vagozar and Back, by each cheque's latest status row. Refresh
 * fetches from IExchequerService and rebuilds allCheques and the four lists. The Manage commands
 * send up to five selected cheques to the ManageChequeDView dialog and, on a Yes result, move them
 * between lists in memory without reloading. RemoveJaryan and ShowVosul change data through the
 * service or a dialog and then run RefreshCommand to rebuild everything. SetSummaries fills each
 * grid's unbound summary row from the current list contents.
 */
using Velviria.Libs.Core.Helpers;

using Microsoft.Win32;

using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;

using Velviria.Libs.Core.Extensions;

using Velviria.Libs.Data;

using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Entities;

using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using ChequeDto = Velviria.Modules.Exchequer.Data.Models.Dtos.ChequeDto;

namespace Velviria.Modules.Exchequer.ViewModels;

/// <summary>
/// The four status lists and their selections are shared state. The Manage callbacks edit the lists
/// in place, while Refresh clears and refills them, so any in-memory move is replaced by server
/// data on the next refresh.
/// </summary>
internal class ManagerChequesViewModel : ViewModelBase, INavigationAware
{
    private readonly IExchequerService exchequerService;
    private readonly IDialogService dialogService;

    /// <summary>
    /// Backing fields for the single-item properties below; SetProperty raises change notification
    /// only when the value changes. The Manage callbacks reset the matching property to null after
    /// a move.
    /// </summary>
    private ChequeDto receiveCheuqe;
    private ChequeDto jaryanCheque;
    private ChequeDto backCheque;
    private ChequeDto vagozarCheque;

    public ChequeDto JaryanCheque
    {
        get => jaryanCheque;
        set => SetProperty(ref jaryanCheque, value);
    }
    public ChequeDto ReceiveCheque
    {
        get => receiveCheuqe;
        set => SetProperty(ref receiveCheuqe, value);
    }
    public ChequeDto BackCheque
    {
        get => backCheque;
        set => SetProperty(ref backCheque, value);
    }
    public ChequeDto VagozarCheque
    {
        get => vagozarCheque;
        set => SetProperty(ref vagozarCheque, value);
    }

    /// <summary>
    /// Both dates are kept as text and parsed only inside Refresh. If the configured bound is null,
    /// GetValueOrDefault yields DateTime's default value, so the box starts with that date rather
    /// than being empty.
    /// </summary>
    public string FromDate { get; set; } = ConstValues.SaleMali.From.GetValueOrDefault().ToShortDateString();
    public string UntilDate { get; set; } = ConstValues.SaleMali.Until.GetValueOrDefault().ToShortDateString();
    /// <summary>
    /// Passed through to the service request to choose which date the range filters on; it has no
    /// effect until the next Refresh.
    /// </summary>
    public bool IsFilterByReceiptDate { get; set; } = true;

    /// <summary>
    /// Each list holds only cheques whose latest status row matches that list's status when Refresh
    /// ran. After that, the Manage callbacks keep the lists updated without a reload.
    /// </summary>
    public ObservableCollection<ChequeDto> ReceiveCheques { get; set; } = new();
    public ObservableCollection<ChequeDto> JaryanCheques { get; set; } = new();
    public ObservableCollection<ChequeDto> VagozarCheques { get; set; } = new();
    public ObservableCollection<ChequeDto> BackCheques { get; set; } = new();
    /// <summary>
    /// These have no initializer, so they stay null until assigned from outside. Every method that
    /// reads them checks for null first, except RemoveJaryan.
    /// </summary>
    public ObservableCollection<object> SelectedReceiveCheques { get; set; }
    public ObservableCollection<object> SelectedJaryanCheques { get; set; }
    public ObservableCollection<object> SelectedVagozarCheques { get; set; }
    public ObservableCollection<object> SelectedBackCheques { get; set; }

    public DelegateCommand RefreshCommand { get; set; }
    public DelegateCommand ManageReceiveChequeCommand { get; set; }
    public DelegateCommand ManageJaryanChequeCommand { get; set; }
    public DelegateCommand ManageVagozarChequeCommand { get; set; }
    public DelegateCommand ManageBackChequeCommand { get; set; }
    public DelegateCommand ShowVosulCommand { get; set; }
    public DelegateCommand<object> RemoveJaryanCommand { get; set; }
    public DelegateCommand ShowHistoryCommand { get; set; }
    /// <summary>
    /// Each of the four summary commands calls SetSummaries with a fixed status, so one grid's
    /// summary row always reads one list.
    /// </summary>
    public DelegateCommand<object> SetReceivedSummariesCommand { get; set; }
    public DelegateCommand<object> SetJaryanSummariesCommand { get; set; }
    public DelegateCommand<object> SetVagozarSummariesCommand { get; set; }
    public DelegateCommand<object> SetBackSummariesCommand { get; set; }

    /// <summary>
    /// Holds the full result of the last refresh that completed, including cheques that are in none
    /// of the four lists. ShowVosul filters its dialog input from here.
    /// </summary>
    private List<ChequeDto> allCheques = new();
    /// <summary>
    /// Increases on each Refresh. A fetch whose version has been overtaken by a newer Refresh
    /// discards its result.
    /// </summary>
    private int refreshVersion;

    public ManagerChequesViewModel(IExchequerService exchequerService, IDialogService dialogService)
    {
        this.exchequerService = exchequerService;
        this.dialogService = dialogService;

        // RefreshCommand is also executed from the RemoveJaryan and ShowVosul callbacks, so those
        // flows reload all data through the same path.
        RefreshCommand = new(Refresh);
        ManageReceiveChequeCommand = new(ManageReceiveCheque);
        ManageJaryanChequeCommand = new(ManageJaryanCheque);
        ManageVagozarChequeCommand = new(ManageVagozarCheque);
        ManageBackChequeCommand = new(ManageBackCheque);
        RemoveJaryanCommand = new(RemoveJaryan);
        ShowVosulCommand = new(ShowVosul);
        ShowHistoryCommand = new(ShowHistory);

        SetReceivedSummariesCommand = new(o =>
        {
            SetSummaries(o, ChequeStatuses.Receive);
        });
        SetJaryanSummariesCommand = new(o =>
        {
            SetSummaries(o, ChequeStatuses.Jaryan);
        });
        SetVagozarSummariesCommand = new(o =>
        {
            SetSummaries(o, ChequeStatuses.Vagozar);
        });
        SetBackSummariesCommand = new(o =>
        {
            SetSummaries(o, ChequeStatuses.Back);
        });

        Title = "مدیریت چک ها";
    }


    /// <summary>
    /// Handles a grid's unbound-row event. For the Cheque.UId column it writes the row count of the
    /// chosen list, and for Cheque.Price it writes the price total with a currency suffix. For
    /// example, three cheques of 1,000,000 each give "3" and "3,000,000" plus the suffix, using the
    /// current culture's group separator.
    /// </summary>
    private void SetSummaries(object obj, ChequeStatuses status)
    {
        // The command parameter must be GridUnBoundRowEventsArgs. Any other type makes this cast
        // throw.
        GridUnBoundRowEventsArgs e = (GridUnBoundRowEventsArgs)obj;
        // Only these two columns are set and marked Handled; the grid fills every other column of
        // the row itself.
        if (e.Column.MappingName == "Cheque.UId")
        {
            if (status == ChequeStatuses.Receive)
            {
                e.Value = string.Format("{0:n0}", ReceiveCheques.Count());
            }
            else if (status == ChequeStatuses.Jaryan)
            {
                e.Value = string.Format("{0:n0}", JaryanCheques.Count());
            }
            else if (status == ChequeStatuses.Vagozar)
            {
                e.Value = string.Format("{0:n0}", VagozarCheques.Count());
            }
            else if (status == ChequeStatuses.Back)
            {
                e.Value = string.Format("{0:n0}", BackCheques.Count());
            }
            e.Handled = true;
        }
        else if (e.Column.MappingName == "Cheque.Price")
        {
            if (status == ChequeStatuses.Receive)
            {
                e.Value = string.Format("{0:n0} ریال", ReceiveCheques.Sum(a => a.Cheque.Price));
            }
            else if (status == ChequeStatuses.Jaryan)
            {
                e.Value = string.Format("{0:n0} ریال", JaryanCheques.Sum(a => a.Cheque.Price));
            }
            else if (status == ChequeStatuses.Vagozar)
            {
                e.Value = string.Format("{0:n0} ریال", VagozarCheques.Sum(a => a.Cheque.Price));
            }
            else if (status == ChequeStatuses.Back)
            {
                e.Value = string.Format("{0:n0} ریال", BackCheques.Sum(a => a.Cheque.Price));
            }
            e.Handled = true;
        }

    }
    private void ShowHistory()
    {
        dialogService.ShowDialog("ChequeHistoryDView");
    }
    /// <summary>
    /// Opens the VosulChequesDView dialog with every cheque in allCheques whose ChequeStatus is
    /// Vosul or Vosul2, then reloads all data whatever the dialog result.
    /// </summary>
    private void ShowVosul()
    {
        IDialogParameters parameters = new DialogParameters();
        // The filter is a deferred query over allCheques. It is evaluated whenever the dialog
        // enumerates it, against whatever allCheques holds at that moment.
        parameters.Add("cheques", allCheques.Where(a => a.ChequeStatus == ChequeStatuses.Vosul || a.ChequeStatus == ChequeStatuses.Vosul2));
        dialogService.ShowDialog("VosulChequesDView", parameters, r =>
        {
            RefreshCommand.Execute();
        });
    }
    /// <summary>
    /// Undoes the latest status change of up to five selected cheques. The parameter picks the
    /// selection: 1 is Jaryan, 2 is Vagozar and 3 is Back.
    /// </summary>
    private void RemoveJaryan(object type)
    {
        // A null parameter or one whose text is not an integer ends the call without any message.
        if (type == null || !int.TryParse(type.ToString(), out int typeId))
        {
            return;
        }
        // Any typeId other than 1, 2 or 3 leaves this list empty, and the empty check below then
        // returns.
        List<ChequeDto> items = new();
        if (typeId == 1)
        {
            items.AddRange(SelectedJaryanCheques.Cast<ChequeDto>().ToList());
        }
        else if (typeId == 2)
        {
            items.AddRange(SelectedVagozarCheques.Cast<ChequeDto>().ToList());
        }
        else if (typeId == 3)
        {
            items.AddRange(SelectedBackCheques.Cast<ChequeDto>().ToList());
        }

        if (items == null || items.Count == 0)
        {
            return;
        }
        // Same five-cheque limit as the Manage commands. Six selected cheques show a message, and
        // nothing is removed.
        if (items.Count > 5)
        {
            dialogService.ShowMessageDialog("هشدار", "بیش از 5 چک را نمی توانید انتخاب کنید");
            return;
        }

        // Nothing changes until the user answers Yes. Any other answer leaves the cheques and the
        // lists as they are.
        dialogService.ShowMessageDialog("هشدار", "با حذف این انتقال ، چک به مرحله قبلی خود باز می گردد. آیا از انجام این عملیات مطمئن هستید؟", MessageDialogButtons.YesNo, async r =>
        {
            if (r.Result == Prism.Services.Dialogs.ButtonResult.Yes)
            {
                foreach (var item in items.Cast<ChequeDto>())
                {
                    // The row with the highest Row value is the current status, the same rule
                    // Refresh uses to place a cheque. Removals run one at a time, each awaited
                    // before the next starts.
                    await exchequerService.RemoveLatestChequeStatus(item.Cheque.ChequeStatuses.OrderByDescending(a => a.Row).First());
                }
                // Runs after every removal has completed, so the lists are rebuilt from server
                // data and each cheque lands in the list of its new latest status.
                RefreshCommand.Execute();
            }
        });

    }
    /// <summary>
    /// Sends up to five selected Back cheques to ManageChequeDView along with their current status.
    /// On a Yes result the selected cheques are dropped from BackCheques.
    /// </summary>
    private void ManageBackCheque()
    {
        if (SelectedBackCheques == null || SelectedBackCheques.Count == 0)
        {
            return;
        }
        if (SelectedBackCheques.Count > 5)
        {
            dialogService.ShowMessageDialog("هشدار", "بیش از 5 چک را نمی توانید انتخاب کنید");
            return;
        }

        IDialogParameters parameters = new DialogParameters();
        // The dialog receives a copy of the selection taken now. The callback below later removes
        // whatever the selection collection holds when the dialog closes.
        parameters.Add("cheques", SelectedBackCheques.Cast<ChequeDto>().ToList());
        parameters.Add("chequeStatus", Velviria.Models.Enums.Entities.ChequeStatuses.Back);

        dialogService.ShowDialog("ManageChequeDView", parameters, r =>
        {
            if (r.Result == Prism.Services.Dialogs.ButtonResult.Yes)
            {
                // The dialog must return both keys on a Yes result. Its edited copies, not the
                // originals, go into the target list.
                List<ChequeDto> editedCheques = r.Parameters.GetValue<List<ChequeDto>>("editedCheques");
                Velviria.Models.Enums.Entities.ChequeStatuses targetStatus = r.Parameters.GetValue<Velviria.Models.Enums.Entities.ChequeStatuses>("targetStatus");
                SelectedBackCheques.Cast<ChequeDto>().ToList().ForEach(a =>
                {
                    BackCheques.Remove(a);
                });
                // Only a Jaryan target is placed in a list here. For any other target the cheques
                // leave BackCheques and appear in no list until the next Refresh.
                if (targetStatus == Velviria.Models.Enums.Entities.ChequeStatuses.Jaryan)
                {
                    JaryanCheques.AddRange(editedCheques);

                }
                // Clears the single-item selection, since the previously selected cheque may no
                // longer be in this list.
                BackCheque = null;
            }
        });

    }
    /// <summary>
    /// Same flow as ManageBackCheque for the Vagozar list. Here the edited cheques are placed in
    /// BackCheques or JaryanCheques, depending on the returned target status.
    /// </summary>
    private void ManageVagozarCheque()
    {
        if (SelectedVagozarCheques == null || SelectedVagozarCheques.Count == 0)
        {
            return;
        }
        if (SelectedVagozarCheques.Count > 5)
        {
            dialogService.ShowMessageDialog("هشدار", "بیش از 5 چک را نمی توانید انتخاب کنید");
            return;
        }

        IDialogParameters parameters = new DialogParameters();
        parameters.Add("cheques", SelectedVagozarCheques.Cast<ChequeDto>().ToList());
        parameters.Add("chequeStatus", Velviria.Models.Enums.Entities.ChequeStatuses.Vagozar);
        dialogService.ShowDialog("ManageChequeDView", parameters, r =>
        {
            if (r.Result == Prism.Services.Dialogs.ButtonResult.Yes)
            {
                List<ChequeDto> editedCheques = r.Parameters.GetValue<List<ChequeDto>>("editedCheques");
                Velviria.Models.Enums.Entities.ChequeStatuses targetStatus = r.Parameters.GetValue<Velviria.Models.Enums.Entities.ChequeStatuses>("targetStatus");
                SelectedVagozarCheques.Cast<ChequeDto>().ToList().ForEach(a =>
                {
                    VagozarCheques.Remove(a);
                });
                // A target other than Back or Jaryan leaves the moved cheques out of every list
                // until Refresh runs.
                if (targetStatus == Velviria.Models.Enums.Entities.ChequeStatuses.Back)
                {
                    BackCheques.AddRange(editedCheques);

                }
                else if (targetStatus == Velviria.Models.Enums.Entities.ChequeStatuses.Jaryan)
                {
                    JaryanCheques.AddRange(editedCheques);

                }
                VagozarCheque = null;
            }
        });

    }
    /// <summary>
    /// Same flow for the Jaryan list. Here the accepted targets are Vagozar and Back.
    /// </summary>
    private void ManageJaryanCheque()
    {
        if (SelectedJaryanCheques == null || SelectedJaryanCheques.Count == 0)
        {
            return;
        }
        if (SelectedJaryanCheques.Count > 5)
        {
            dialogService.ShowMessageDialog("هشدار", "بیش از 5 چک را نمی توانید انتخاب کنید");
            return;
        }

        IDialogParameters parameters = new DialogParameters();
        parameters.Add("cheques", SelectedJaryanCheques.Cast<ChequeDto>().ToList());
        parameters.Add("chequeStatus", Velviria.Models.Enums.Entities.ChequeStatuses.Jaryan);
        dialogService.ShowDialog("ManageChequeDView", parameters, r =>
        {
            if (r.Result == Prism.Services.Dialogs.ButtonResult.Yes)
            {
                List<ChequeDto> editedCheques = r.Parameters.GetValue<List<ChequeDto>>("editedCheques");
                Velviria.Models.Enums.Entities.ChequeStatuses targetStatus = r.Parameters.GetValue<Velviria.Models.Enums.Entities.ChequeStatuses>("targetStatus");
                // The originals are removed by reference from JaryanCheques before the edited
                // copies are added elsewhere, so a cheque never shows in two lists at once.
                SelectedJaryanCheques.Cast<ChequeDto>().ToList().ForEach(a =>
                {
                    JaryanCheques.Remove(a);
                });
                if (targetStatus == Velviria.Models.Enums.Entities.ChequeStatuses.Vagozar)
                {
                    VagozarCheques.AddRange(editedCheques);

                }
                else if (targetStatus == Velviria.Models.Enums.Entities.ChequeStatuses.Back)
                {
                    BackCheques.AddRange(editedCheques);

                }
                JaryanCheque = null;
            }
        });

    }
    /// <summary>
    /// Same flow for the Receive list, which has the widest set of targets: Jaryan, Back and
    /// Vagozar.
    /// </summary>
    private void ManageReceiveCheque()
    {
        if (SelectedReceiveCheques == null || SelectedReceiveCheques.Count == 0)
        {
            return;
        }
        if (SelectedReceiveCheques.Count > 5)
        {
            dialogService.ShowMessageDialog("هشدار", "بیش از 5 چک را نمی توانید انتخاب کنید");
            return;
        }

        IDialogParameters parameters = new DialogParameters();
        parameters.Add("cheques", SelectedReceiveCheques.Cast<ChequeDto>().ToList());
        parameters.Add("chequeStatus", Velviria.Models.Enums.Entities.ChequeStatuses.Receive);
        dialogService.ShowDialog("ManageChequeDView", parameters, r =>
        {
            if (r.Result == Prism.Services.Dialogs.ButtonResult.Yes)
            {
                List<ChequeDto> editedCheques = r.Parameters.GetValue<List<ChequeDto>>("editedCheques");
                Velviria.Models.Enums.Entities.ChequeStatuses targetStatus = r.Parameters.GetValue<Velviria.Models.Enums.Entities.ChequeStatuses>("targetStatus");
                SelectedReceiveCheques.Cast<ChequeDto>().ToList().ForEach(a =>
                {
                    ReceiveCheques.Remove(a);
                });
                // These branches cover every target status this view model places locally. Any
                // other status drops the cheques from view until the next Refresh.
                if (targetStatus == Velviria.Models.Enums.Entities.ChequeStatuses.Jaryan)
                {
                    JaryanCheques.AddRange(editedCheques);
                }
                else if (targetStatus == Velviria.Models.Enums.Entities.ChequeStatuses.Back)
                {
                    BackCheques.AddRange(editedCheques);
                }
                else if (targetStatus == Velviria.Models.Enums.Entities.ChequeStatuses.Vagozar)
                {
                    VagozarCheques.AddRange(editedCheques);
                }
                ReceiveCheque = null;
            }

        });
    }

    /// <summary>
    /// This view model always reports false here.
    /// </summary>
    public override bool IsRepeat { get => false; }

    /// <summary>
    /// Rebuilds all data from the service. Parsing comes first, so a date that fails to parse shows
    /// a message and returns before anything is cleared, and the old lists stay on screen.
    /// </summary>
    private async void Refresh()
    {
        DateTime from;
        DateTime until;
        try
        {
            from = PersianDateTime.Parse(FromDate).ToDateTime();
            until = PersianDateTime.Parse(UntilDate).ToDateTime();
        }
        catch
        {
            dialogService.ShowMessageDialog("هشدار", "فرمت تاریخ صحیح نمی باشد");
            return;
        }

        // The version is taken before the await. If Refresh runs twice, the first call comes back
        // with version 1 while refreshVersion is 2, so it returns and only the second result is
        // shown.
        int version = ++refreshVersion;
        // All lists are cleared before the fetch, so the grids show empty while the request is
        // pending.
        allCheques.Clear();

        ReceiveCheques.Clear();
        JaryanCheques.Clear();
        VagozarCheques.Clear();
        BackCheques.Clear();

        var cheques = await exchequerService.GetCheques(new ExFindRequest
        {
            FromDate = from,
            UntilDate = until,
            IsFilterByReceiptDate = IsFilterByReceiptDate
        });
        if (version != refreshVersion)
        {
            return;
        }
        // Only reached by the newest refresh, so allCheques never mixes results from two requests.
        allCheques.AddRange(cheques);

        if (allCheques.Count > 0)
        {
            // Each cheque goes only to the list matching its highest-Row status. A cheque with no
            // status rows, or whose latest status is none of these four, stays only in allCheques.
            ReceiveCheques.AddRange(allCheques.Where(a =>
            {
                ExChequeStatuses? statusDto = a.Cheque.ChequeStatuses.OrderByDescending(a => a.Row).FirstOrDefault();
                if (statusDto == null)
                {
                    return false;
                }
                return statusDto.ChequeStatus == ChequeStatuses.Receive;
            }));
            JaryanCheques.AddRange(allCheques.Where(a =>
            {
                ExChequeStatuses? statusDto = a.Cheque.ChequeStatuses.OrderByDescending(a => a.Row).FirstOrDefault();
                if (statusDto == null)
                {
                    return false;
                }
                return statusDto.ChequeStatus == ChequeStatuses.Jaryan;
            }));
            VagozarCheques.AddRange(allCheques.Where(a =>
            {
                ExChequeStatuses? statusDto = a.Cheque.ChequeStatuses.OrderByDescending(a => a.Row).FirstOrDefault();
                if (statusDto == null)
                {
                    return false;
                }
                return statusDto.ChequeStatus == ChequeStatuses.Vagozar;
            }));
            BackCheques.AddRange(allCheques.Where(a =>
            {
                ExChequeStatuses? statusDto = a.Cheque.ChequeStatuses.OrderByDescending(a => a.Row).FirstOrDefault();
                if (statusDto == null)
                {
                    return false;
                }
                return statusDto.ChequeStatus == ChequeStatuses.Back;
            }));

            // Called on all four lists after they are filled, and skipped entirely when the
            // service returned no cheques.
            ReceiveCheques.Refresh();
            JaryanCheques.Refresh();
            VagozarCheques.Refresh();
            BackCheques.Refresh();
        }

    }


    /// <summary>
    /// Returning true lets Prism reuse this instance for every navigation request to this view, so
    /// lists and date filters survive navigating away and back.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// Nothing loads on navigation; data appears only after RefreshCommand runs.
    /// </summary>
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
    }
}
