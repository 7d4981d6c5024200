using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Services.Dialogs;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Transfer;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;

namespace Velviria.Modules.Trade.Main.ViewModels;

/// <summary>
/// Sends service factors to the tax authority and records the sent invoices as service tax rows.
/// </summary>
internal class SendServiceToTaxDViewModel : SendToTaxDViewModelBase<TrServiceFactors, TrTaxServiceFactors>
{
    public SendServiceToTaxDViewModel(ITaxService taxService, ISellService sellService, IDialogService dialogService)
        : base(taxService, sellService, dialogService)
    {
    }

    public override string Title => "ارسال صورتحساب خدمات به سامانه مودیان";

    protected override List<TrServiceFactors> LoadFactors(List<TrServiceFactors> factors) => sellService.ExplicitLoadTaxServiceFactors(factors);

    protected override InvoiceDto BuildInvoice(TrServiceFactors factor, string ecoNumber, string memberId) =>
        taxService.GetServiceInvoice(new ServiceInvoiceInput(factor,
            !string.IsNullOrEmpty(factor.Customer?.Person?.EcoCode), ecoNumber, memberId, OldTxType.Add));

    protected override int GetFactorId(TrServiceFactors factor) => factor.Id;

    protected override TrTaxServiceFactors CreateTaxFactor(TrServiceFactors factor, InvoiceDto invoice, PacketResponse response) => new()
    {
        ServiceFactorId = factor.Id,
        UserId = ConstValues.User.Id,
        SendDate = DateTime.Now,
        RefrenceId = response.ReferenceNumber,
        UId = response.Uid,
        Errors = response.ErrorDetail,
        IsSuccess = string.IsNullOrEmpty(response.ErrorDetail),
        TaxId = invoice.Header.Taxid,
        TaxFactorStatus = TaxFactorStatuses.New
    };

    protected override Task InsertTaxFactors(List<TrTaxServiceFactors> taxFactors) => sellService.InsertServiceTaxFactors(taxFactors);
}
