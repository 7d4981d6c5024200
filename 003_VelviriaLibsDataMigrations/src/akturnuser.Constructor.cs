/*
 * Part of the akturnuser EF Core migration, adding only an empty constructor.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations {

    public partial class akturnuser : Migration {

        /// <summary>
        /// Empty body, so only the implicit base Migration constructor runs.
        /// </summary>
        public akturnuser() {}

    }

}
