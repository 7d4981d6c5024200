using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Velviria.Libs.Data.Migrations
{
    public partial class akskinconsumes_serviceId : Migration
    {
    }
}
