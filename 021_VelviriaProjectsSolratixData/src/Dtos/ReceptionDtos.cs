/*
 * Wraps a turn entity and its receipt and description records in read-only display views, and
 * defines a search request for turns. TurnDto computes every derived value from its Turn property
 * on each read: Shamsi-formatted dates, payment totals by checkout type, the remaining balance,
 * and numbered child rows. Many of its members dereference Turn directly, so Turn must be set
 * before they are read. DescDto and TurnReceiveDto give a single description or receipt a 1-based
 * row number and formatted date.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class TurnDto
    {
        public int Row { get; set; }
        public AkTurns Turn { get; set; }
        /// <summary>
        /// Only the first service is exposed; the result is null when Services is null or empty.
        /// </summary>
        public AkServices Service => Turn.Services?.FirstOrDefault()?.Service;
        public string Date => Turn.Date.ConvertMiladiToShamsi();
        public TimeSpan Time => Turn.Date.TimeOfDay;
        public List<DescDto> Descs => Turn.Descs?.Select((a, i) => new DescDto { Desc = a, Row = i + 1 }).ToList();
        /// <summary>
        /// Descs builds a new list on every read. This picks the text of the description with the
        /// latest Date, or null when there are none.
        /// </summary>
        public string LatestTurnDesc => Descs?.OrderByDescending(a => a.Desc.Date)?.FirstOrDefault()?.Desc?.Desc;
        public string TurnStatus => Turn.TurnStatus.GetDescription();
        public string TurnMode => Turn.TurnMode.GetDescription();
        public string CreationDate => Turn.CreatedAt.ConvertMiladiToShamsi("HH:mm   yy/MM/dd");
        public string ReceiveDate => Turn.CounterDate.HasValue ? Turn.CounterDate.Value.ConvertMiladiToShamsi("HH:mm yy/MM/dd") : string.Empty;

        /// <summary>
        /// Sums only the receipts with this checkout type. It yields 0 when Receives is null or
        /// none match.
        /// </summary>
        public decimal Pos => Turn?.Receives?.Where(x => x.CheckoutType == CheckoutTypes.Pos)?.Sum(x => x.Amount) ?? 0;
        public decimal CardToCard => Turn?.Receives?.Where(x => x.CheckoutType == CheckoutTypes.CardToCard)?.Sum(x => x.Amount) ?? 0;
        public decimal Cash => Turn?.Receives?.Where(x => x.CheckoutType == CheckoutTypes.Cash)?.Sum(x => x.Amount) ?? 0;
        public decimal TotalPrice => Turn?.Services?.Sum(a => a.Price) ?? 0;
        public decimal TotalReceived => Turn.Receives?.Sum(a => a.Amount) ?? 0;
        /// <summary>
        /// For example, a price of 500 with 300 received leaves 200, so IsPaid is false.
        /// Overpayment gives a negative remainder, and IsPaid is then true.
        /// </summary>
        public decimal TotalRemain => TotalPrice - TotalReceived;
        public bool IsPaid => TotalRemain <= 0;
        /// <summary>
        /// Joins the description texts with "||", or returns null when there are no descriptions.
        /// </summary>
        public string AllDescs => Descs == null || !Descs.Any() ? null : string.Join("||", Descs?.Select(a => a.Desc?.Desc));
        /// <summary>
        /// If Patient is null, both parts are null and the result is a single space.
        /// </summary>
        public string PatientFullName { get => (Turn.Patient?.Name + " " + Turn.Patient?.LastName); }
        public string ReceiveDescription { get => GetReceiveDescription(Turn?.Receives?.ToList()); }
        public string ServiceNames => string.Join("\n", Turn.Services?.Select(a => a.Service?.Name) ?? Array.Empty<string>());
        /// <summary>
        /// Only card-to-card receipts add their card number and deposit-time lines. Desc is
        /// appended without a line break, so the next receipt's text continues on the same line.
        /// Returns an empty string for a null list.
        /// </summary>
        private string GetReceiveDescription(List<AkTurnReceives> receives)
        {
            if (receives == null) return string.Empty;

            StringBuilder stringBuilder = new();
            foreach (AkTurnReceives receive in receives)
            {
                if (!string.IsNullOrEmpty(receive.CardNumber) && receive.CheckoutType == CheckoutTypes.CardToCard)
                    stringBuilder.AppendLine($"شماره کارت {receive.CardNumber}");

                if (receive.DepositDate != null && receive.CheckoutType == CheckoutTypes.CardToCard)
                    stringBuilder.AppendLine($"ساعت واریزی {receive.DepositDate.GetValueOrDefault().ToString("HH:mm")} در تاریخ {receive.Date.ConvertMiladiToShamsi()}");

                if (!string.IsNullOrEmpty(receive.Desc))
                    stringBuilder.Append(receive.Desc);
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Row numbers are 1-based and follow the order of the underlying collection.
        /// </summary>
        public List<SkinServiceDto> Services => Turn.Services?.Select((a, i) => new SkinServiceDto(i + 1, a)).ToList();
        public List<TurnReceiveDto> Receives => Turn.Receives?.Select((a, i) => new TurnReceiveDto { Row = i + 1, Receive = a }).ToList();
    }

    public class DescDto
    {
        public AkTurnDescs Desc { get; set; }
        public string Date => Desc.Date.ConvertMiladiToShamsi();
        public TimeSpan Time => Desc.Date.TimeOfDay;
        public int Row { get; set; }
    }
    public class TurnFindRequest
    {
        public DateTime? FromTime { get; set; }
        public DateTime? UntilTime { get; set; }
        public int? DoctorId { get; set; }
        public int? SectionId { get; set; }
        public int? ServiceId { get; set; }
        public int? ClinicId { get; set; }
        public string? Mobile { get; set; }
        public string? NationalCode { get; set; }
        /// <summary>
        /// With the defaults of 0 and int.MaxValue, results are effectively unpaged unless a caller
        /// sets these.
        /// </summary>
        public int? Skip { get; set; } = 0;
        public int? Take { get; set; } = int.MaxValue;
        public string? PatientName { get; set; }
        public int? UserId { get; set; }
        public string? Desc { get; set; }
        public AkTurnStatuses? Status { get; set; }
        public AkTurnTypes? TurnType { get; set; }
        public AkTurnModes? TurnMode { get; set; }
        public SurgeryStatuses? SurgeryStatus { get; set; }
        public string? SectionName { get; set; }
        public string? ServiceName { get; set; }
        public string? UserName { get; set; }
        public string? DoctorName { get; set; }
        public string? ClinicName { get; set; }
        public string? PatientInfo { get; set; }
        public int? PatientId { get; set; }
        /// <summary>
        /// Defaults to every SurgeryStatuses value as an int, so all surgery statuses are included
        /// unless narrowed.
        /// </summary>
        public List<int> Statuses { get; set; } = Enum.GetValues<SurgeryStatuses>().Select(a => (int)a).ToList();
    }

    public class TurnReceiveDto
    {
        public AkTurnReceives Receive { get; set; }
        public int Row { get; set; }
        public string Date => Receive.Date.ConvertMiladiToShamsi();
        public string User => Receive?.User?.Name;
        public decimal Amount => Receive.Amount;
        public string Type => Receive.Reason.GetDescription();
        public string CheckoutType => Receive.CheckoutType.GetDescription();
        public string ReceiveDescription => GetReceiveDescription(Receive);
        /// <summary>
        /// Unlike the version in TurnDto, this adds the card and deposit lines whatever the
        /// checkout type. It prints the deposit time as a raw TimeOfDay and ends Desc with a line
        /// break.
        /// </summary>
        private string GetReceiveDescription(AkTurnReceives receive)
        {
            if (receive == null) return string.Empty;

            StringBuilder stringBuilder = new();
            if (!string.IsNullOrEmpty(receive.CardNumber))
                stringBuilder.AppendLine($"شماره کارت {receive.CardNumber}");

            if (receive.DepositDate != null)
                stringBuilder.AppendLine($"ساعت واریزی {receive.DepositDate.GetValueOrDefault().TimeOfDay}");

            if (!string.IsNullOrEmpty(receive.Desc))
                stringBuilder.AppendLine(receive.Desc);
            return stringBuilder.ToString();
        }
    }

}
