using Microsoft.EntityFrameworkCore;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Modules.Accountant.Data.Repository;

public partial class AccountRepository
{
    public int? GetLatestPersonUId() => context.FloatPersons.IgnoreQueryFilters().Max(a => (int?)a.UId);

    /// <summary>A new person with its float item in the item's groups; a person without a number gets the next one.</summary>
    public async Task<FloatPersons> InsertPerson(FloatPersons person)
    {
        var entity = new FloatPersons { FloatItem = NewItem(person.FloatItem, FloatTypes.Person) };
        CopyPerson(person, entity);
        entity.UId = person.UId > 0 ? person.UId : (GetLatestPersonUId() ?? 0) + 1;
        Save(() => context.FloatPersons.Add(entity));
        return await GetPerson(entity.FloatItemId);
    }

    /// <summary>Writes the person's fields (its number stays) and its item's name, and replaces the item's groups by the given ones.</summary>
    public async Task<FloatPersons> EditPerson(FloatPersons person)
    {
        var floatItemId = 0;
        Save(() =>
        {
            var entity = context.FloatPersons.Find(person.Id);
            CopyPerson(person, entity);
            entity.UpdatedAt = DateTime.Now;
            floatItemId = entity.FloatItemId;
        });
        EditItem(floatItemId, person.FloatItem);
        return await GetPerson(floatItemId);
    }

    private static void CopyPerson(FloatPersons from, FloatPersons to)
    {
        to.PersonType = from.PersonType;
        to.NationalCode = from.NationalCode;
        to.NationalId = from.NationalId;
        to.EcoCode = from.EcoCode;
        to.RegistrationCode = from.RegistrationCode;
        to.CompanyName = from.CompanyName;
        to.Phone = from.Phone;
        to.Mobile = from.Mobile;
        to.Email = from.Email;
        to.BirthDate = from.BirthDate;
        to.Gender = from.Gender;
        to.PostalCode = from.PostalCode;
        to.Address = from.Address;
        to.CreditLimit = from.CreditLimit;
        to.RelationId = from.RelationId;
        to.PhotoUrl = from.PhotoUrl;
        to.CardNumber = from.CardNumber;
        to.AccountNumber = from.AccountNumber;
        to.ShobeCode = from.ShobeCode;
        to.ProvienceId = from.Provience?.Id ?? from.ProvienceId;
        to.CityId = from.City?.Id ?? from.CityId;
    }
}
