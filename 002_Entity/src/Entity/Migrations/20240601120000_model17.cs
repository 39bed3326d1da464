using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable
#pragma warning disable SYSLIB1054, CA1814, CA1861, IDE0060, CA1505
namespace Entity.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DataContext))]
    [Migration("20240601120000_model17")]
    public partial class model17 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Four new tables. Each has a SQLite autoincrement key and nullable Created and
            // Updated stamps stored as TEXT.
            migrationBuilder.CreateTable(
                name: "Settings",
                columns: table => new
                {
                    SettingId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: false),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Settings", x => x.SettingId);
                });

            migrationBuilder.CreateTable(
                name: "SpoolLogs",
                columns: table => new
                {
                    SpoolLogId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FilamentSpoolId = table.Column<int>(type: "INTEGER", nullable: false),
                    FilamentStorePositionId = table.Column<int>(type: "INTEGER", nullable: false),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SpoolLogs", x => x.SpoolLogId);
                });

            migrationBuilder.CreateTable(
                name: "Trackings",
                columns: table => new
                {
                    TrackingId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Trackings", x => x.TrackingId);
                });

            migrationBuilder.CreateTable(
                name: "FilamentHumiditys",
                columns: table => new
                {
                    FilamentHumidityId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Identifier = table.Column<string>(type: "TEXT", nullable: false),
                    Humidity = table.Column<double>(type: "REAL", nullable: false),
                    Temperature = table.Column<double>(type: "REAL", nullable: false),
                    Power = table.Column<double>(type: "REAL", nullable: false),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FilamentHumiditys", x => x.FilamentHumidityId);
                });

            // The three scale ids on Printers are nullable and indexed, but no foreign key
            // constraint is declared. Down must drop the same index names before the columns.
            foreach (var column in new[] { "FilamentScale1Id", "FilamentScale2Id", "FilamentScale3Id" })
            {
                migrationBuilder.AddColumn<int>(name: column, table: "Printers", type: "INTEGER", nullable: true);
                migrationBuilder.CreateIndex(name: "IX_Printers_" + column, table: "Printers", column: column);
            }

            foreach (var column in new[] { "Humidity", "Temperature", "Power" })
            {
                // Nullable, so existing spools get no value rather than a default.
                migrationBuilder.AddColumn<double>(name: column, table: "FilamentSpools", type: "REAL", nullable: true);
            }

            // Decimal maps to TEXT in SQLite, as with CostFilament and CostPower below.
            migrationBuilder.AddColumn<decimal>(name: "Cost", table: "FilamentTypes", type: "TEXT", nullable: true);

            migrationBuilder.AddColumn<int>(name: "FilamentSpoolId", table: "PrintJobLogs", type: "INTEGER", nullable: true);
            // Existing rows get 0, which matches IsFinished.Open.
            migrationBuilder.AddColumn<int>(name: "IsFinished", table: "PrintJobLogs", type: "INTEGER", nullable: false, defaultValue: 0);
            migrationBuilder.AddColumn<decimal>(name: "CostFilament", table: "PrintJobLogs", type: "TEXT", nullable: true);
            migrationBuilder.AddColumn<decimal>(name: "CostPower", table: "PrintJobLogs", type: "TEXT", nullable: true);
            migrationBuilder.CreateIndex(name: "IX_PrintJobLogs_FilamentSpoolId", table: "PrintJobLogs", column: "FilamentSpoolId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverses Up. Every name here must match the name used there exactly.
            migrationBuilder.DropTable(name: "Settings");
            migrationBuilder.DropTable(name: "SpoolLogs");
            migrationBuilder.DropTable(name: "Trackings");
            migrationBuilder.DropTable(name: "FilamentHumiditys");

            foreach (var column in new[] { "FilamentScale1Id", "FilamentScale2Id", "FilamentScale3Id" })
            {
                migrationBuilder.DropIndex(name: "IX_Printers_" + column, table: "Printers");
                migrationBuilder.DropColumn(name: column, table: "Printers");
            }

            foreach (var column in new[] { "Humidity", "Temperature", "Power" })
            {
                migrationBuilder.DropColumn(name: column, table: "FilamentSpools");
            }

            migrationBuilder.DropColumn(name: "Cost", table: "FilamentTypes");

            // The index is dropped before its column, mirroring the order used for Printers.
            migrationBuilder.DropIndex(name: "IX_PrintJobLogs_FilamentSpoolId", table: "PrintJobLogs");
            foreach (var column in new[] { "FilamentSpoolId", "IsFinished", "CostFilament", "CostPower" })
            {
                migrationBuilder.DropColumn(name: column, table: "PrintJobLogs");
            }
        }
    }
}
