namespace Velviria.Libs.Data.Migrations
{
    using Velviria.Libs.Data.Models;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;

    [DbContext(typeof(DatabaseContext))]
    [Migration("20240910095207_tr_cashier_marketer")]
    public partial class tr_cashier_marketer : Migration
    {
    }
}
