/*
 * Declares an empty public parameterless constructor for the EF Core migration class payment.
 */
#nullable disable
using Microsoft.EntityFrameworkCore.Migrations;


namespace Velviria.Libs.Data.Migrations
{
    public partial class payment : Migration
    {
        /// <summary>
        /// Adds no setup beyond what the Migration base constructor does.
        /// </summary>
        public payment()
        {

        }
    }
}
