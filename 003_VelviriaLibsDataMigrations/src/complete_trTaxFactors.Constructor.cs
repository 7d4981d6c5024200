/*
 * Declares an explicit, empty, public parameterless constructor for the partial EF Core migration
 * class.
 */
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class complete_trTaxFactors : Migration
    {
        /// <summary>
        /// The body adds nothing, but the implicit base Migration constructor call still runs.
        /// </summary>
        public complete_trTaxFactors()
        {
        }
    }
}
