using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Services.Dialogs;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Modules.Trade.Data.Service.Contracts;

namespace Velviria.Modules.Trade.Main.ViewModels;

// "TaxServiceFactorsView" of the tax hub: formal service factors and their tax rows.
internal class TaxServiceFactorsViewModel : TaxFactorsViewModelBase<ServiceFactorDto, TrTaxServiceFactors>
{
    public TaxServiceFactorsViewModel(ISellService sellService, ITaxService taxService, IDialogService dialogService)
        : base(sellService, taxService, dialogService)
    {
        Title = "فاکتورهای خدمات";
    }

    protected override string SendDialogName => "SendServiceToTaxDView";
    protected override Task<IEnumerable<ServiceFactorDto>> GetPage(TaxFactorFindRequest request) => sellService.GetTaxServiceFactors(request);
    protected override int GetCount(TaxFactorFindRequest request) => sellService.GetTaxServiceFactorsCount(request);
    protected override object GetFactors(List<ServiceFactorDto> rows) => rows.Select(a => a.ServiceFactor).ToList();
    protected override TrTaxServiceFactors LatestTaxFactor(ServiceFactorDto row) => row.ServiceFactor.TaxServiceFactors?.OrderByDescending(a => a.SendDate).FirstOrDefault();
    protected override string ReferenceOf(TrTaxServiceFactors taxFactor) => taxFactor.RefrenceId;

    protected override void ApplyStatus(TrTaxServiceFactors taxFactor, string status, TaxStatusRoot answer)
    {
        taxFactor.TaxStatus = status;
        taxFactor.StatusDate = DateTime.Now;
        if (answer == null)
            return;
        taxFactor.ConfirmationReferenceId = answer.confirmationReferenceId;
        taxFactor.Errors = Messages(answer.error);
        taxFactor.TaxMessage = Messages(answer.warning);
        taxFactor.IsSuccess = answer.success;
    }

    protected override Task UpdateTaxFactors(List<TrTaxServiceFactors> taxFactors) => sellService.UpdateServiceTaxFactors(taxFactors);
}
