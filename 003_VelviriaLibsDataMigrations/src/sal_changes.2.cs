namespace Velviria.Libs.Data.Migrations
{
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Migrations;

    [DbContext(typeof(DatabaseContext))]
    [Migration("20240423143408_sal_changes")]
    public partial class sal_changes : Migration
    {
        
    }
}
