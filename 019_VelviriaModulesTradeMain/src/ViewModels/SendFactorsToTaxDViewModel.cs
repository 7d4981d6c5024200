using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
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
/// Sends sell factors (or, with isBack, their returns) to the tax authority and records the sent
/// invoices as tax factor rows.
/// </summary>
internal class SendFactorsToTaxDViewModel : SendToTaxDViewModelBase<TrSellFactors, TrTaxFactors>
{
    private bool isBack;
    private List<TrBackOfSells> backOfSells = [];
    private TaxFactorStatuses status;

    public SendFactorsToTaxDViewModel(ITaxService taxService, ISellService sellService, IDialogService dialogService)
        : base(taxService, sellService, dialogService)
    {
    }

    public override string Title => "ارسال صورتحساب به سامانه مودیان";

    protected override void ReadParameters(IDialogParameters parameters)
    {
        isBack = parameters.ContainsKey("isBack") && parameters.GetValue<bool>("isBack");
        backOfSells = parameters.GetValue<List<TrBackOfSells>>("backOfSells") ?? [];
        status = parameters.ContainsKey("Status") ? parameters.GetValue<TaxFactorStatuses>("Status") : TaxFactorStatuses.New;
    }

    protected override List<TrSellFactors> LoadFactors(List<TrSellFactors> factors) => sellService.ExplicitLoadTaxFactors(factors);

    protected override InvoiceDto BuildInvoice(TrSellFactors factor, string ecoNumber, string memberId)
    {
        var backOfSell = isBack ? backOfSells.FirstOrDefault(a => a.SellFactorId == factor.Id) : null;
        var input = new InvoiceInput(factor, factor.Customer?.Person?.PersonType ?? PersonTypes.Person, ecoNumber, memberId,
            isBack ? OldTxType.Back : OldTxType.Add);
        return taxService.GetSellInvoice(input, backOfSell);
    }

    protected override int GetFactorId(TrSellFactors factor) => factor.Id;

    protected override TrTaxFactors CreateTaxFactor(TrSellFactors factor, InvoiceDto invoice, PacketResponse response) => new()
    {
        Row = (factor.TaxFactors?.Count ?? 0) + 1,
        SellFactorId = factor.Id,
        UserId = ConstValues.User.Id,
        SendDate = DateTime.Now,
        ReferenceId = response.ReferenceNumber,
        UId = response.Uid,
        Errors = response.ErrorDetail,
        IsSuccess = string.IsNullOrEmpty(response.ErrorDetail),
        TaxId = invoice.Header.Taxid,
        TaxFactorStatus = status
    };

    protected override Task InsertTaxFactors(List<TrTaxFactors> taxFactors) => sellService.InsertTaxFactors(taxFactors);
}

/// <summary>
/// The tax private key the program keeps base64-encoded in HKCU\SOFTWARE\DaAccSettings, value TaxPK.
/// </summary>
internal static class TaxKeys
{
    public static string GetPrivateKey()
    {
        using var key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\DaAccSettings");
        var encoded = key?.GetValue("TaxPK")?.ToString();
        return string.IsNullOrEmpty(encoded) ? string.Empty : Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
    }

    /// <summary>Stores the key as GetPrivateKey reads it (TaxSettingsView).</summary>
    public static void SetPrivateKey(string privateKey)
    {
        using var key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\DaAccSettings");
        key.SetValue("TaxPK", Convert.ToBase64String(Encoding.UTF8.GetBytes(privateKey)));
    }
}
