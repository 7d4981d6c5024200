using Mapster;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Dtos;

namespace Velviria.Projects.Argon.Data.Repository.Helpers;

/// <summary>
/// Mapster rules of the Argon lists. The repositories project through the injected mapper's
/// config and ArgonRepo.GetDocs through the global one, so the module applies these to
/// TypeAdapterConfig.GlobalSettings and registers a Mapper over it.
/// </summary>
public class ArgonMappings : IRegister
{
    public void Register(TypeAdapterConfig config)
    {
        config.NewConfig<FloatItems, ArgPersonDto>()
            .Map(d => d.NationalCode, s => s.Person.NationalCode)
            .Map(d => d.Mobile, s => s.Person.Mobile);

        config.NewConfig<ArgonCommissions, ArgCommissionDto>()
            .Map(d => d.Date, s => s.CreatedDateTime.ConvertMiladiToShamsi("yyyy/MM/dd"))
            .Map(d => d.Time, s => s.CreatedDateTime.TimeOfDay);

        config.NewConfig<ArgOffsets, ArgOffsetDto>()
            .Map(d => d.Date, s => s.Date.ConvertMiladiToShamsi("yyyy/MM/dd"))
            .Map(d => d.Time, s => s.Date.TimeOfDay);

        // A shallow copy of the document (GetDocs drops the time of its date, which must not reach
        // the tracked entity), with its child articles as the rows.
        config.NewConfig<AccDocs, DocDto>()
            .MapWith(s => new DocDto
            {
                Doc = s.ShallowCopy(),
                Articles = s.Children == null ? new List<DocArticleDto>() : s.Children.Select(a => new DocArticleDto { Article = a }).ToList()
            });
    }
}
