#pragma warning disable 219, 612, 618
#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [global::Microsoft.EntityFrameworkCore.Infrastructure.DbContextAttribute(typeof(global::Velviria.Libs.Data.DatabaseContext))]
    [global::Microsoft.EntityFrameworkCore.Migrations.MigrationAttribute("20230806151148_tr_pos_uid")]
    public partial class tr_pos_uid : global::Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
