namespace Velviria.Libs.Data.Migrations;
using Microsoft.EntityFrameworkCore.Migrations;
public partial class salary_entities : Migration { }
