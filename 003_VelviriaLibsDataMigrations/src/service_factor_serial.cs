/*
 * Declares a partial Entity Framework Core migration class with an empty public constructor.
 */
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class service_factor_serial : Migration
    {
        /// <summary>
        /// Does no work, but lets EF Core's migration tooling create the class without arguments.
        /// </summary>
        public service_factor_serial()
        {    
        }


    }
}
