/*
 * Holds the person details of one float item: identity codes, contact data, birth date, gender,
 * address, bank fields and an optional credit limit. Province and city are separate optional
 * references, so nothing here makes the city belong to the chosen province. Relations holds the
 * person's contacts, and Personels holds the personnel rows built on this person.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class FloatPersons:EntityDef
    {
        public int UId { get; set; }
        public int FloatItemId { get; set; }
        public FloatItems FloatItem { get; set; }
        public string NationalCode { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public PersonTypes PersonType { get; set; }
        public DateTime? BirthDate { get; set; }
        public Genders Gender { get; set; }
        public string PostalCode { get; set; }
        public string Address { get; set; }
        public string EcoCode { get; set; }
        public string RegistrationCode { get; set; }
        /// <summary>
        /// RelationId is a nullable key with no navigation property beside it.
        /// </summary>
        public int? RelationId { get; set; }
        public string Email { get; set; }
        public string NationalId { get; set; }
        public string CompanyName { get; set; }
        /// <summary>
        /// CreditLimit is nullable, so no limit (null) and a zero limit are stored as different
        /// values.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal? CreditLimit { get; set; }
        public int? ProvienceId { get; set; }
        public MainProviences Provience { get; set; }
        public int? CityId { get; set; }
        public MainCities City { get; set; }
        public string PhotoUrl { get; set; }
        public string CardNumber { get; set; }
        public string AccountNumber { get; set; }
        public string ShobeCode { get; set; }
        public ICollection<FloatPersonRelations> Relations { get; set; }
        public ICollection<SalPersonels> Personels { get; set; }
    }
}
