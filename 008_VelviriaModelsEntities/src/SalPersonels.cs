/*
 * Employment details built on a FloatPersons row: family, education, role, employment, insurance,
 * workplace and workshop data. Contracts and attendance entries are listed under it. The cost
 * center is a float item and its group a float group, and both are optional.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class SalPersonels:EntityDef
    {
        public int FloatPersonId { get; set; }
        public FloatPersons FloatPerson { get; set; }
        public string FatherName { get; set; }
        public string Shenasnameh { get; set; }
        /// <summary>
        /// These enum fields are nullable, so each may be left unchosen instead of taking the
        /// enum's zero value.
        /// </summary>
        public Marriages? Marriage { get; set; }
        public Nationalities? Nationality { get; set; }
        public int ChildsCount { get; set; }
        public string BirthPlace { get; set; }
        public Educations? Education { get; set; }
        public string EducationDesc { get; set; }
        public int SalRoleId { get; set; }
        public SalRoles SalRole { get; set; }
        public EmploymentTypes? EmploymentType { get; set; }
        public SalStatuses? SalStatus { get; set; }
        public InsuranceTypes? InsuranceType { get; set; }
        public string InsuranceNumber { get; set; }
        /// <summary>
        /// InitialInsuranceMonths is a plain count and defaults to 0.
        /// </summary>
        public int InitialInsuranceMonths { get; set; }
        public int WorkPlaceId { get; set; }
        public SalWorkPlaces WorkPlace { get; set; }
        public int WorkshopId { get; set; }
        public SalWorkshops Workshop { get; set; }
        /// <summary>
        /// CostCenterId and CostCenterGroupId are set independently, so nothing here keeps the
        /// chosen item inside the chosen group.
        /// </summary>
        public int? CostCenterId { get; set; }
        public FloatItems CostCenter { get; set; }
        public int? CostCenterGroupId { get; set; }
        public FloatGroups CostCenterGroup { get; set; }
        public ICollection<SalContracts> Contracts { get; set; }
        public ICollection<SalPersonelTeraffics> PersonelTeraffics { get; set; }
    }
}
