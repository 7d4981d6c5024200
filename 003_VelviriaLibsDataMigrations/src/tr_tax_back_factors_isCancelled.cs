using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20241123145407_tr_tax_back_factors_isCancelled")]
    public partial class tr_tax_back_factors_isCancelled : Migration
    {
    }
}
