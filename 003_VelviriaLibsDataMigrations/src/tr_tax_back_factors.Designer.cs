namespace Velviria.Libs.Data.Migrations
{
    using Velviria.Libs.Data;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;

    [DbContext(typeof(DatabaseContext))]
    [Migration("20241123083106_tr_tax_back_factors")]
    public partial class tr_tax_back_factors : Migration
    {
    }
}
