using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Velviria.Models.Enums;
using Velviria.Models.Entities;
using Velviria.Models.Org.Entities;
#nullable disable

namespace Velviria.Libs.Data.Migrations {
    public partial class cash_day_debt: Migration {
    }
}
