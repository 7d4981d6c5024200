/*
 * Declares an Entity Framework Core migration for DatabaseContext, and EF Core orders and records
 * it by its Migration attribute id.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(DatabaseContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20230211083740_sal_personels")]
    public partial class sal_personels : Migration
    {
        /// <summary>
        /// A public parameterless constructor lets EF Core create the migration when it finds it by
        /// its attributes.
        /// </summary>
        public sal_personels()
        {            
        }
    }
}
