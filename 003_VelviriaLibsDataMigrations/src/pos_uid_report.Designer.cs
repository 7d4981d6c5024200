#region

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#endregion

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Velviria.Libs.Data.Migrations;
public partial class pos_uid_report : Migration { }
