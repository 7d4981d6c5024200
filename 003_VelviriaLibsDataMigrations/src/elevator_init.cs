/*
 * Defines an Entity Framework Core migration for DatabaseContext that creates three separate SQL
 * Server tables for elevator records, controller QR code settings and devices, and removes them
 * again. Up builds each table with an identity ID primary key and mostly nullable columns. It
 * passes every column and table comment to the SQL Server provider, which stores them as extended
 * properties in the database. Down is the inverse of Up and drops the same three tables. The
 * Migration attribute's ID sets where this step falls among the context's migrations. The tooling
 * runs Up when the step is applied and Down when it is reverted.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Velviria.Libs.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DatabaseContext))]
    [Migration("20240902082314_elevator_init")]
    public partial class elevator_init : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // In Elevator_Basic, ID is an identity column starting at 1 and stepping by 1, so
            // inserts must leave it to the database. Only ID, EquCode and EquPlaceCode are NOT
            // NULL, so readers of every other column must handle null. FloorCount is nvarchar(50)
            // rather than int, so any ordering done in SQL is textual: "10" sorts before "9".
            // Accessible's comment lists codes 0, 1 and 2, but the column is a plain int with no
            // check constraint.
            migrationBuilder.CreateTable(
                name: "Elevator_Basic",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "电梯名称"),
                    EquCode = table.Column<string>(type: "nvarchar(50)", nullable: false, comment: "设备号"),
                    EquPlaceCode = table.Column<string>(type: "nvarchar(50)", nullable: false, comment: "归属楼盘名称"),
                    Code = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "电梯编码"),
                    FloorCount = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "楼层数量"),
                    Place = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "地址"),
                    Category = table.Column<int>(type: "int", nullable: true, comment: "类型"),
                    Manufacturer = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "生产厂家"),
                    ProductionDate = table.Column<DateTime>(type: "datetime", nullable: true, comment: "生产日期"),
                    Status = table.Column<int>(type: "int", nullable: true, comment: "状态"),
                    Version = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "版本"),
                    ClientIp = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "设备IP"),
                    ClientType = table.Column<int>(type: "int", nullable: true, comment: "设备类型"),
                    CreatedTime = table.Column<DateTime>(type: "datetime", nullable: true, comment: "创建时间"),
                    ModifiedTime = table.Column<DateTime>(type: "datetime", nullable: true, comment: "修改时间"),
                    Transferors = table.Column<int>(type: "int", nullable: true, comment: "运载力"),
                    Accessible = table.Column<int>(type: "int", nullable: true, comment: "供快递柜运营用户存包柜的地址状态 0不可用 1可用 2忙碌"),
                    TrialOperationDuration = table.Column<int>(type: "int", nullable: true, comment: "试运行时长"),
                    TrialOperationEndTime = table.Column<DateTime>(type: "datetime", nullable: true, comment: "试运行结束时间"),
                    Description = table.Column<string>(type: "nvarchar(500)", nullable: true, comment: "理由")
                },
                constraints: table =>
                {
                    // ID is the only key, and no unique index is declared, so the schema alone
                    // lets two rows share the same EquCode or Code.
                    table.PrimaryKey("PK_Elevator_Basic", x => x.ID);
                },
                comment: "电梯或扶梯基本信息");

            // In Elevator_Control_QRCode, Code is the only required column besides ID. QRCodeBase
            // is nvarchar(max), unlike the 50-character limits elsewhere, so it can hold long
            // content. A string longer than its column size, such as a 51-character Token, makes
            // SQL Server reject the insert instead of storing it. UpcomingTime is a plain nullable
            // int. The rule in its comment, that 0 or a negative value means no notification, is
            // not enforced by the schema.
            migrationBuilder.CreateTable(
                name: "Elevator_Control_QRCode",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Code = table.Column<string>(type: "nvarchar(50)", nullable: false, comment: "智能物流控制器编码 短码"),
                    QRCodeBase = table.Column<string>(type: "nvarchar(max)", nullable: true, comment: "电梯直投二维码"),
                    DDCode = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "物流电梯DD协议号"),
                    IsDare = table.Column<bool>(type: "bit", nullable: true, comment: "是否大货仓（取放件管理用）"),
                    IsBackModel = table.Column<bool>(type: "bit", nullable: true, comment: "是否有返回接口"),
                    CreatedTime = table.Column<DateTime>(type: "datetime", nullable: true, comment: "创建时间"),
                    ModifiedTime = table.Column<DateTime>(type: "datetime", nullable: true, comment: "修改时间"),
                    IsTransFloor = table.Column<bool>(type: "bit", nullable: true, comment: "层间转运"),
                    Capacity = table.Column<int>(type: "int", nullable: true, comment: "设备容量"),
                    Size = table.Column<int>(type: "int", nullable: true, comment: "设备格口数"),
                    HostType = table.Column<int>(type: "int", nullable: true, comment: "主机型号"),
                    Unit = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "机身组件所属单位"),
                    IsPullNum = table.Column<bool>(type: "bit", nullable: true, comment: "获取取件码是否需要楼层"),
                    IsFloorLiveJudge = table.Column<bool>(type: "bit", nullable: true, comment: "是否判断运营人员在目标楼层"),
                    CallFloorTimeOut = table.Column<int>(type: "int", nullable: true, comment: "呼梯开关门等待时间"),
                    TransPictureOut = table.Column<int>(type: "int", nullable: true, comment: "中转照片无人取货撤回时间"),
                    DeviceHead = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "DeviceNo头部"),
                    Protocal = table.Column<int>(type: "int", nullable: true, comment: "协议类型"),
                    BackIP = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "扶梯协议回调ip"),
                    BackPort = table.Column<int>(type: "int", nullable: true, comment: "扶梯协议回调port"),
                    AccessKey = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "AccessKey"),
                    Token = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "授权码"),
                    UpcomingTime = table.Column<int>(type: "int", nullable: true, comment: "即将抵达时间，单位秒，0或负数为不通知里程")
                },
                constraints: table =>
                {
                    // No foreign key links this table to Elevator_Basic or Elevator_Device. Any
                    // association between their Code values has to be maintained outside this
                    // schema.
                    table.PrimaryKey("PK_Elevator_Control_QRCode", x => x.ID);
                },
                comment: "智能物流控制器二维码信息");

            // Elevator_Device repeats many Elevator_Basic columns with the same types. Here,
            // though, Code and Name are the required fields instead of EquCode and EquPlaceCode.
            // It also adds the IsTransfer flag and a CargoLocations count. Description allows up
            // to 500 characters, ten times the usual 50.
            migrationBuilder.CreateTable(
                name: "Elevator_Device",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Code = table.Column<string>(type: "nvarchar(50)", nullable: false, comment: "设备编码"),
                    Name = table.Column<string>(type: "nvarchar(50)", nullable: false, comment: "设备名称"),
                    BelongCode = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "归属单位"),
                    Place = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "地址"),
                    Category = table.Column<int>(type: "int", nullable: true, comment: "类型"),
                    Manufacturer = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "生产厂家"),
                    ProductionDate = table.Column<DateTime>(type: "datetime", nullable: true, comment: "生产时间"),
                    Status = table.Column<int>(type: "int", nullable: true, comment: "状态"),
                    Version = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "当前版本"),
                    ClientIp = table.Column<string>(type: "nvarchar(50)", nullable: true, comment: "设备ip"),
                    ClientType = table.Column<int>(type: "int", nullable: true, comment: "设备类型"),
                    CreatedTime = table.Column<DateTime>(type: "datetime", nullable: true, comment: "创建时间"),
                    ModifiedTime = table.Column<DateTime>(type: "datetime", nullable: true, comment: "修改时间"),
                    Transferors = table.Column<int>(type: "int", nullable: true, comment: "运载力"),
                    Accessible = table.Column<int>(type: "int", nullable: true, comment: "供快递柜运营用户存包柜的地址状态 0不可用 1可用 2忙碌"),
                    IsTransfer = table.Column<bool>(type: "bit", nullable: true, comment: "是否中转平台"),
                    CargoLocations = table.Column<int>(type: "int", nullable: true, comment: "货位数"),
                    Description = table.Column<string>(type: "nvarchar(500)", nullable: true, comment: "理由")
                },
                constraints: table =>
                {
                    // As in the other two tables, the primary key is on the identity ID alone.
                    table.PrimaryKey("PK_Elevator_Device", x => x.ID);
                },
                comment: "设备");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also deletes all of its rows, so reverting this migration loses the
            // data in it. None of the three tables references another, so the drops can run in any
            // order.
            migrationBuilder.DropTable(
                name: "Elevator_Basic");

            // Removes the controller QR code table along with any stored access keys and tokens.
            migrationBuilder.DropTable(
                name: "Elevator_Control_QRCode");

            // After this last drop, the schema is back to its state before Up ran, and none of the
            // three tables exists.
            migrationBuilder.DropTable(
                name: "Elevator_Device");
        }
    }
}
