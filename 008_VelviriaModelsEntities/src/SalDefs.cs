/*
 * A set of pay amounts and rates that contracts and pay slips refer to. It covers base monthly,
 * daily and hourly salary, insurance caps and the employer share, allowances such as Housing,
 * ChildRight, Bon, Transportation and Grocery, and the payment method and pay slip type. Each
 * contract and each pay slip stores its own SalDefId, and SalRulings links one rulings record to
 * this set.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class SalDefs : EntityDef
    {
        public decimal MaxDailyInsurance { get; set; }
        /// <summary>
        /// The amounts from here on keep two decimals, so 1234567.89 fits exactly and 1234567.895
        /// does not.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Housing { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal ChildRight { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Attraction { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Sanavat { get; set; }
        /// <summary>
        /// RuznameSubmitDate is nullable, so it may stay unset.
        /// </summary>
        public DateTime? RuznameSubmitDate { get; set; }
        public PaymentMethods PaymentMethod { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal NormalMissionAmount { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal EmployerInsurance { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Bon { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Transportation { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Grocery { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal DailyPerf { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal MaxInsuranceSalary { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal BaseMonthlySalary { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal ConstDailySalary { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal ConstHourlySalary { get; set; }
        /// <summary>
        /// HasInsurance is a plain flag. The insurance amounts stay stored whether it is true or
        /// false.
        /// </summary>
        public bool HasInsurance { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal OtherAdvantages { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal SarparastiRight { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal TakmiliInsurance { get; set; }
        public SalPaySlipTypes PaySlipType { get; set; }
        public ICollection<SalContracts> PersonelContracts { get; set; }
        public ICollection<SalPaySlips> PaySlips { get; set; }
        public SalRulings SalRulings { get; set; }
    }
}
