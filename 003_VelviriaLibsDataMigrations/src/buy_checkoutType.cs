using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    public partial class buy_checkoutType : Migration
    {
        #region - - - - - - Constructors - - - - - -

        /// <inheritdoc />
        public buy_checkoutType()
        {

        }
        
        #endregion
    }
}
