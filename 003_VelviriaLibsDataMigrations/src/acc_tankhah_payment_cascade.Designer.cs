using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class acc_tankhah_payment_cascade : Migration
    {
    }
}
