using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    public partial class trvars : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "TrArticleProductVars");

            migrationBuilder.DropTable(
                name: "TrVariableValues");

            migrationBuilder.DropTable(
                name: "TrVariables");
        }
    }
}
