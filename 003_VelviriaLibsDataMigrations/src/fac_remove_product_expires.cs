using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations;

/// <inheritdoc />
public partial class fac_remove_product_expires: Migration {
}
