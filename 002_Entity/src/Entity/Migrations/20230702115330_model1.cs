using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Entity.Migrations
{
    /// <inheritdoc />
    public partial class model1 : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "FilamentScales");

            migrationBuilder.DropTable(
                name: "JobFilePrintJobs");

            migrationBuilder.DropTable(
                name: "Mandants");

            migrationBuilder.DropTable(
                name: "PrinterPrintJobs");

            migrationBuilder.DropTable(
                name: "StorePositions");

            migrationBuilder.DropTable(
                name: "Stores");

            migrationBuilder.DropTable(
                name: "JobFiles");

            migrationBuilder.DropTable(
                name: "Printers");

            migrationBuilder.DropTable(
                name: "PrintJobs");

            migrationBuilder.DropTable(
                name: "FileGroups");

            migrationBuilder.DropTable(
                name: "Cams");

            migrationBuilder.DropTable(
                name: "FilamentSpools");

            migrationBuilder.DropTable(
                name: "LineManagers");

            migrationBuilder.DropTable(
                name: "Powers");

            migrationBuilder.DropTable(
                name: "PrinterGroups");

            migrationBuilder.DropTable(
                name: "FilamentStorePositions");

            migrationBuilder.DropTable(
                name: "FilamentTypes");

            migrationBuilder.DropTable(
                name: "FilamentStores");
        }
    }
}
