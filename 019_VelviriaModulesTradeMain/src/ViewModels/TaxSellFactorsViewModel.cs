using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Services.Dialogs;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;

namespace Velviria.Modules.Trade.Main.ViewModels;

// "TaxSellFactorsView" of the tax hub: formal sell factors and their tax rows.
internal class TaxSellFactorsViewModel : TaxFactorsViewModelBase<SellFactorDto, TrTaxFactors>
{
    public TaxSellFactorsViewModel(ISellService sellService, ITaxService taxService, IDialogService dialogService)
        : base(sellService, taxService, dialogService)
    {
        Title = "فاکتورهای فروش";
    }

    protected override string SendDialogName => "SendFactorsToTaxDView";
    protected override Task<IEnumerable<SellFactorDto>> GetPage(TaxFactorFindRequest request) => sellService.GetTaxSellFactors(request);
    protected override int GetCount(TaxFactorFindRequest request) => sellService.GetTaxSellFactorsCount(request);
    protected override object GetFactors(List<SellFactorDto> rows) => rows.Select(a => a.SellFactor).ToList();
    protected override TrTaxFactors LatestTaxFactor(SellFactorDto row) => row.SellFactor.TaxFactors?.OrderByDescending(a => a.Row).FirstOrDefault();
    protected override string ReferenceOf(TrTaxFactors taxFactor) => taxFactor.ReferenceId;

    protected override void ApplyStatus(TrTaxFactors taxFactor, string status, TaxStatusRoot answer)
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

    protected override Task UpdateTaxFactors(List<TrTaxFactors> taxFactors) => sellService.UpdateTaxFactors(taxFactors);
}
