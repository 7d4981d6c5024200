/*
 * Adds an empty public parameterless constructor to the partial akdepositdate migration class; it
 * does no work of its own.
 */
using Velviria.Libs.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velviria.Libs.Data.Migrations
{
    public partial class akdepositdate : Migration
    {
        public akdepositdate()
        {

        }
    }
}
