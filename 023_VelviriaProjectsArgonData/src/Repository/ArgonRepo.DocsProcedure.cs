/*
 * Returns every row produced by the parameterless GetDocs stored procedure, mapped to DocDto
 * objects by Dapper.
 */
using System.Data;
using Velviria.Libs.Data;
using Velviria.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.Find;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Repository.Helpers;
using Dapper;
using MapsterMapper;

namespace Velviria.Projects.Argon.Data.Repository;

public partial class ArgonRepo : IArgonRepo
{
    #region GetDocs

    public async Task<IEnumerable<DocDto>> GetDocsAsync()
    {

        // Parameters are null because the procedure takes none, and Dapper maps result columns to
        // DocDto properties by name.
        return await DbConnection.QueryAsync<DocDto>("GetDocs", null, commandType: CommandType.StoredProcedure);
    }

    #endregion
}
