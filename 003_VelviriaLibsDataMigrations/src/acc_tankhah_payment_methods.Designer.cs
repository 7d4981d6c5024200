using Microsoft.EntityFrameworkCore.Migrations;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Velviria.Libs.Data;


#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240311085727_acc_tankhah_payment_methods")]
    public partial class acc_tankhah_payment_methods : Migration
    {
    }
}
