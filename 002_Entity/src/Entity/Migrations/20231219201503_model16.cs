/*
 * Adds a PrintJobLogs table to the SQLite schema and removes it on rollback. Up creates the table
 * with an optional foreign key to Printers and an index on that key, and Down drops the table
 * again.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable
#pragma warning disable SYSLIB1054, CA1814, CA1861, IDE0060, CA1505
namespace Entity.Migrations
{
    /// <inheritdoc />
    public partial class model16 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only the key and Delete are non-nullable, so a log row can be stored before its end
            // time or its filament and power readings are known.
            migrationBuilder.CreateTable(
                name: "PrintJobLogs",
                columns: table => new
                {
                    PrintJobLogId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PrinterId = table.Column<int>(type: "INTEGER", nullable: true),
                    TimeStart = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TimeEnd = table.Column<DateTime>(type: "TEXT", nullable: true),
                    FilamentStart = table.Column<double>(type: "REAL", nullable: true),
                    FilamentEnd = table.Column<double>(type: "REAL", nullable: true),
                    PowerStart = table.Column<double>(type: "REAL", nullable: true),
                    PowerEnd = table.Column<double>(type: "REAL", nullable: true),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrintJobLogs", x => x.PrintJobLogId);
                    // PrinterId is nullable, so a log row need not name a printer, but a value it
                    // does hold must match an existing Printers row.
                    table.ForeignKey(
                        name: "FK_PrintJobLogs_Printers_PrinterId",
                        column: x => x.PrinterId,
                        principalTable: "Printers",
                        principalColumn: "PrinterId");
                });

            // The index is not unique, so one printer can own many log rows.
            migrationBuilder.CreateIndex(
                name: "IX_PrintJobLogs_PrinterId",
                table: "PrintJobLogs",
                column: "PrinterId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also drops its index and foreign key, so Down needs no separate
            // steps, but any logged rows are lost.
            migrationBuilder.DropTable(
                name: "PrintJobLogs");
        }
    }
}
