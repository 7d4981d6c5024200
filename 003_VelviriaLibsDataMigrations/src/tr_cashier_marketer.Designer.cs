namespace Velviria.Libs.Data.Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    public partial class tr_cashier_marketer : Migration
    {
    }
}
