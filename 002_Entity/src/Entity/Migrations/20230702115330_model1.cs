/*
 * Builds the SQLite schema for the printer, camera, filament, file and print-job tables, and
 * removes it again. Up creates eighteen tables in an order where every table a foreign key points
 * at already exists. Tables without references come first, then filament store positions, spools
 * and scales, then job files, printers and store positions, and last the two link tables. It then
 * adds one index for each of the seventeen foreign-key columns. Down drops the same eighteen
 * tables in reverse dependency order. EF Core calls Up when the migration is applied and Down when
 * it is reverted; the two methods share no state.
 */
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
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The first ten tables declare no foreign keys, so their order among themselves does
            // not matter. They must all exist before the later tables whose constraints name them.
            // Each key column carries the Sqlite:Autoincrement annotation, which makes SQLite emit
            // AUTOINCREMENT. Ids of deleted rows are then never handed out again.
            migrationBuilder.CreateTable(
                name: "Cams",
                columns: table => new
                {
                    CamId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Path = table.Column<string>(type: "TEXT", nullable: false),
                    Index = table.Column<int>(type: "INTEGER", nullable: false),
                    Activ = table.Column<int>(type: "INTEGER", nullable: false),
                    FramesSec = table.Column<int>(type: "INTEGER", nullable: false),
                    Mirror = table.Column<int>(type: "INTEGER", nullable: false),
                    ScalH = table.Column<int>(type: "INTEGER", nullable: false),
                    ScalW = table.Column<int>(type: "INTEGER", nullable: false),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Printers.CamId points at this key, so Cams must be created before Printers.
                    // Nothing else in this schema references cameras.
                    table.PrimaryKey("PK_Cams", x => x.CamId);
                });

            // FilamentStores is the root of the filament storage chain: FilamentStores, then
            // FilamentStorePositions, then FilamentSpools. Each link is a nullable foreign key, so
            // a spool can exist without a position and a position without a store.
            migrationBuilder.CreateTable(
                name: "FilamentStores",
                columns: table => new
                {
                    FilamentStoreId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Description = table.Column<string>(type: "TEXT", nullable: false),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // FilamentStorePositions.FilamentStoreId references this key, which is why
                    // this table has to precede FilamentStorePositions.
                    table.PrimaryKey("PK_FilamentStores", x => x.FilamentStoreId);
                });

            // Diameter is a decimal stored as TEXT, the way the SQLite provider keeps decimals so
            // that no precision is lost to floating point. The two temperatures are plain non-null
            // integers with no range check in the schema.
            migrationBuilder.CreateTable(
                name: "FilamentTypes",
                columns: table => new
                {
                    FilamentTypeId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Manufacturer = table.Column<string>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: false),
                    Color = table.Column<string>(type: "TEXT", nullable: false),
                    Diameter = table.Column<decimal>(type: "TEXT", nullable: false),
                    NozzleTemperature = table.Column<int>(type: "INTEGER", nullable: false),
                    BadTemperature = table.Column<int>(type: "INTEGER", nullable: false),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // FilamentSpools.FilamentTypeId references this key. Many spools may share one
                    // type, because the index on that column is not unique.
                    table.PrimaryKey("PK_FilamentTypes", x => x.FilamentTypeId);
                });

            // Name and Description are required TEXT, while Created and Updated may be null. The
            // same nullable Created/Updated pair and a required integer Delete column recur on
            // most tables below.
            migrationBuilder.CreateTable(
                name: "FileGroups",
                columns: table => new
                {
                    FileGroupId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: false),
                    Focus = table.Column<int>(type: "INTEGER", nullable: false),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FileGroups", x => x.FileGroupId);
                });

            // GroupName is the only nullable text column among the standalone tables.
            // Printers.LineManagerId references this table's key.
            migrationBuilder.CreateTable(
                name: "LineManagers",
                columns: table => new
                {
                    LineManagerId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GroupName = table.Column<string>(type: "TEXT", nullable: true),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LineManagers", x => x.LineManagerId);
                });

            // Mandants holds only its autoincrement key. No other table here references it, so it
            // can be created and dropped in any position.
            migrationBuilder.CreateTable(
                name: "Mandants",
                columns: table => new
                {
                    MandantId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Mandants", x => x.MandantId);
                });

            // Name and IP are required text. IP is stored as free TEXT with no format constraint
            // at the database level. Printers.PowerId references this key.
            migrationBuilder.CreateTable(
                name: "Powers",
                columns: table => new
                {
                    PowerId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    IP = table.Column<string>(type: "TEXT", nullable: false),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Powers", x => x.PowerId);
                });

            // PrinterGroups is referenced from two places: Printers.PrinterGroupId and
            // JobFiles.PrinterGroupId. Both tables must therefore come after it.
            migrationBuilder.CreateTable(
                name: "PrinterGroups",
                columns: table => new
                {
                    PrinterGroupId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrinterGroups", x => x.PrinterGroupId);
                });

            // The counters CountTotal, CountStarted and CountFinished are independent non-null
            // integers. The schema does not enforce any relation between them, such as finished
            // being no more than started. DeliveryDate is the one DateTime column in the schema
            // that is required.
            migrationBuilder.CreateTable(
                name: "PrintJobs",
                columns: table => new
                {
                    PrintJobId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: false),
                    Prio = table.Column<int>(type: "INTEGER", nullable: false),
                    CountTotal = table.Column<int>(type: "INTEGER", nullable: false),
                    CountStarted = table.Column<int>(type: "INTEGER", nullable: false),
                    CountFinished = table.Column<int>(type: "INTEGER", nullable: false),
                    Closed = table.Column<int>(type: "INTEGER", nullable: false),
                    IsFinished = table.Column<int>(type: "INTEGER", nullable: false),
                    DeliveryDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Both link tables reference this key: JobFilePrintJobs ties jobs to files,
                    // and PrinterPrintJobs ties jobs to printers.
                    table.PrimaryKey("PK_PrintJobs", x => x.PrintJobId);
                });

            // Stores has no foreign keys and is referenced by none. StorePositions below links
            // only to FilamentSpools, not to this table.
            migrationBuilder.CreateTable(
                name: "Stores",
                columns: table => new
                {
                    StoreId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Stores", x => x.StoreId);
                });

            // This is the first table with a constraint. It can only be created now because
            // FilamentStores already exists.
            migrationBuilder.CreateTable(
                name: "FilamentStorePositions",
                columns: table => new
                {
                    FilamentStorePositionId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Position = table.Column<int>(type: "INTEGER", nullable: false),
                    FilamentStoreId = table.Column<int>(type: "INTEGER", nullable: true),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Position is a required integer. No unique index covers Position together
                    // with FilamentStoreId, so the same position number can appear more than once
                    // in one store.
                    table.PrimaryKey("PK_FilamentStorePositions", x => x.FilamentStorePositionId);
                    // No onDelete action is given, so the database neither cascades nor nulls out
                    // dependents. While SQLite foreign-key checks are on, a store still referenced
                    // by positions cannot be deleted until those rows are cleared or reassigned.
                    // Every foreign key in this migration is declared the same way.
                    table.ForeignKey(
                        name: "FK_FilamentStorePositions_FilamentStores_FilamentStoreId",
                        column: x => x.FilamentStoreId,
                        principalTable: "FilamentStores",
                        principalColumn: "FilamentStoreId");
                });

            // Length, weight and offset columns are all nullable, so a spool can be recorded
            // before it is measured. FilamentScaleId and PrinterId are plain integer columns: no
            // constraint or index is declared for them here. Links between spools, scales and
            // printers are enforced only from the FilamentScales and Printers side.
            migrationBuilder.CreateTable(
                name: "FilamentSpools",
                columns: table => new
                {
                    FilamentSpoolId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Identifier = table.Column<string>(type: "TEXT", nullable: false),
                    Nfc = table.Column<string>(type: "TEXT", nullable: false),
                    Info = table.Column<string>(type: "TEXT", nullable: false),
                    Length = table.Column<double>(type: "REAL", nullable: true),
                    LengthTotal = table.Column<double>(type: "REAL", nullable: true),
                    Weight = table.Column<double>(type: "REAL", nullable: true),
                    WeightNew = table.Column<double>(type: "REAL", nullable: true),
                    WeightOffset = table.Column<int>(type: "INTEGER", nullable: true),
                    FilamentTypeId = table.Column<int>(type: "INTEGER", nullable: true),
                    FilamentStorePositionId = table.Column<int>(type: "INTEGER", nullable: true),
                    FilamentScaleId = table.Column<int>(type: "INTEGER", nullable: true),
                    PrinterId = table.Column<int>(type: "INTEGER", nullable: true),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // FilamentSpools has to follow both FilamentStorePositions and FilamentTypes,
                    // because it holds a foreign key to each.
                    table.PrimaryKey("PK_FilamentSpools", x => x.FilamentSpoolId);
                    // A spool sits in at most one store position through this nullable column. A
                    // position may hold several spools, since its index is not unique.
                    table.ForeignKey(
                        name: "FK_FilamentSpools_FilamentStorePositions_FilamentStorePositionId",
                        column: x => x.FilamentStorePositionId,
                        principalTable: "FilamentStorePositions",
                        principalColumn: "FilamentStorePositionId");
                    // A null FilamentTypeId is allowed, so a spool row does not require a type to
                    // exist.
                    table.ForeignKey(
                        name: "FK_FilamentSpools_FilamentTypes_FilamentTypeId",
                        column: x => x.FilamentTypeId,
                        principalTable: "FilamentTypes",
                        principalColumn: "FilamentTypeId");
                });

            // FilamentScales is created after FilamentSpools because it points at a spool.
            // Printers later references scales, so this table must also precede Printers.
            migrationBuilder.CreateTable(
                name: "FilamentScales",
                columns: table => new
                {
                    FilamentScaleId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Description = table.Column<string>(type: "TEXT", nullable: false),
                    FilamentSpoolId = table.Column<int>(type: "INTEGER", nullable: true),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Together with the unique index created further down, FilamentSpoolId gives a
                    // one-to-one link: each spool can sit on at most one scale.
                    table.PrimaryKey("PK_FilamentScales", x => x.FilamentScaleId);
                    // The reference runs from scale to spool. Deleting a spool that a scale still
                    // points at is therefore blocked, not cascaded.
                    table.ForeignKey(
                        name: "FK_FilamentScales_FilamentSpools_FilamentSpoolId",
                        column: x => x.FilamentSpoolId,
                        principalTable: "FilamentSpools",
                        principalColumn: "FilamentSpoolId");
                });

            // Size is a 64-bit long stored as INTEGER, so files larger than 2 GB fit. Checksum and
            // Thumb are required text.
            migrationBuilder.CreateTable(
                name: "JobFiles",
                columns: table => new
                {
                    JobFileId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Checksum = table.Column<string>(type: "TEXT", nullable: false),
                    Thumb = table.Column<string>(type: "TEXT", nullable: false),
                    Size = table.Column<long>(type: "INTEGER", nullable: false),
                    FileGroupId = table.Column<int>(type: "INTEGER", nullable: true),
                    PrinterGroupId = table.Column<int>(type: "INTEGER", nullable: true),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_JobFiles", x => x.JobFileId);
                    // A file may belong to one file group or to none.
                    table.ForeignKey(
                        name: "FK_JobFiles_FileGroups_FileGroupId",
                        column: x => x.FileGroupId,
                        principalTable: "FileGroups",
                        principalColumn: "FileGroupId");
                    // A file may also be tied to one printer group. It is independent of its file
                    // group, since both columns are separately nullable.
                    table.ForeignKey(
                        name: "FK_JobFiles_PrinterGroups_PrinterGroupId",
                        column: x => x.PrinterGroupId,
                        principalTable: "PrinterGroups",
                        principalColumn: "PrinterGroupId");
                });

            // Printers has the most references, to cameras, power entries, line managers, printer
            // groups, spools and scales. It can therefore only be created once all six of those
            // tables exist. Nozzle is a nullable decimal stored as TEXT, and the space dimensions
            // and power-off settings are required integers. CurrentPrintJobId has no constraint
            // declared, so the database does not check it against PrintJobs.
            migrationBuilder.CreateTable(
                name: "Printers",
                columns: table => new
                {
                    PrinterId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Printername = table.Column<string>(type: "TEXT", nullable: true),
                    Ip = table.Column<string>(type: "TEXT", nullable: false),
                    Image = table.Column<string>(type: "TEXT", nullable: true),
                    ComPort = table.Column<string>(type: "TEXT", nullable: true),
                    Baud = table.Column<int>(type: "INTEGER", nullable: true),
                    PrinterType = table.Column<int>(type: "INTEGER", nullable: true),
                    PrinterState = table.Column<int>(type: "INTEGER", nullable: true),
                    BambuSN = table.Column<string>(type: "TEXT", nullable: true),
                    BambuAccCode = table.Column<string>(type: "TEXT", nullable: true),
                    Nozzle = table.Column<decimal>(type: "TEXT", nullable: true),
                    SpaceWidth = table.Column<int>(type: "INTEGER", nullable: false),
                    SpaceHeight = table.Column<int>(type: "INTEGER", nullable: false),
                    SpaceDeep = table.Column<int>(type: "INTEGER", nullable: false),
                    PowerAutoOff = table.Column<int>(type: "INTEGER", nullable: false),
                    PowerAutoOffTemp = table.Column<int>(type: "INTEGER", nullable: false),
                    CurrentPrintJobId = table.Column<int>(type: "INTEGER", nullable: true),
                    CamId = table.Column<int>(type: "INTEGER", nullable: true),
                    PowerId = table.Column<int>(type: "INTEGER", nullable: true),
                    LineManagerId = table.Column<int>(type: "INTEGER", nullable: true),
                    PrinterGroupId = table.Column<int>(type: "INTEGER", nullable: true),
                    FilamentSpoolId = table.Column<int>(type: "INTEGER", nullable: true),
                    FilamentScaleId = table.Column<int>(type: "INTEGER", nullable: true),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // PrinterPrintJobs references this key, which is why that link table comes
                    // after Printers.
                    table.PrimaryKey("PK_Printers", x => x.PrinterId);
                    // Several printers may share one camera, because the CamId index is not
                    // unique.
                    table.ForeignKey(
                        name: "FK_Printers_Cams_CamId",
                        column: x => x.CamId,
                        principalTable: "Cams",
                        principalColumn: "CamId");
                    // The FilamentScaleId index is not unique, so the schema lets more than one
                    // printer name the same scale.
                    table.ForeignKey(
                        name: "FK_Printers_FilamentScales_FilamentScaleId",
                        column: x => x.FilamentScaleId,
                        principalTable: "FilamentScales",
                        principalColumn: "FilamentScaleId");
                    // The unique index on this column means a spool can be assigned to at most one
                    // printer at a time. SQLite treats NULLs as distinct in unique indexes, so
                    // many printers can have no spool.
                    table.ForeignKey(
                        name: "FK_Printers_FilamentSpools_FilamentSpoolId",
                        column: x => x.FilamentSpoolId,
                        principalTable: "FilamentSpools",
                        principalColumn: "FilamentSpoolId");
                    table.ForeignKey(
                        name: "FK_Printers_LineManagers_LineManagerId",
                        column: x => x.LineManagerId,
                        principalTable: "LineManagers",
                        principalColumn: "LineManagerId");
                    table.ForeignKey(
                        name: "FK_Printers_Powers_PowerId",
                        column: x => x.PowerId,
                        principalTable: "Powers",
                        principalColumn: "PowerId");
                    // Printers and job files share printer groups, so printers and job files can
                    // be matched through PrinterGroupId.
                    table.ForeignKey(
                        name: "FK_Printers_PrinterGroups_PrinterGroupId",
                        column: x => x.PrinterGroupId,
                        principalTable: "PrinterGroups",
                        principalColumn: "PrinterGroupId");
                });

            // StorePositions only references a spool. Its index is not unique, so one spool may
            // appear in several rows.
            migrationBuilder.CreateTable(
                name: "StorePositions",
                columns: table => new
                {
                    StorePositionId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FilamentSpoolId = table.Column<int>(type: "INTEGER", nullable: true),
                    Created = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Delete = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StorePositions", x => x.StorePositionId);
                    // This is the last table that depends on FilamentSpools. It must be dropped
                    // before FilamentSpools in Down.
                    table.ForeignKey(
                        name: "FK_StorePositions_FilamentSpools_FilamentSpoolId",
                        column: x => x.FilamentSpoolId,
                        principalTable: "FilamentSpools",
                        principalColumn: "FilamentSpoolId");
                });

            // This link table has its own surrogate key instead of a composite key. Both sides are
            // nullable, and the pair is not unique, so the same file and job can be linked more
            // than once.
            migrationBuilder.CreateTable(
                name: "JobFilePrintJobs",
                columns: table => new
                {
                    JobFilePrintJobId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    JobFileId = table.Column<int>(type: "INTEGER", nullable: true),
                    PrintJobId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // JobFilePrintJobs must come after both JobFiles and PrintJobs, since it holds
                    // foreign keys to each.
                    table.PrimaryKey("PK_JobFilePrintJobs", x => x.JobFilePrintJobId);
                    table.ForeignKey(
                        name: "FK_JobFilePrintJobs_JobFiles_JobFileId",
                        column: x => x.JobFileId,
                        principalTable: "JobFiles",
                        principalColumn: "JobFileId");
                    table.ForeignKey(
                        name: "FK_JobFilePrintJobs_PrintJobs_PrintJobId",
                        column: x => x.PrintJobId,
                        principalTable: "PrintJobs",
                        principalColumn: "PrintJobId");
                });

            // This link table has the same shape as JobFilePrintJobs, but it relates print jobs to
            // printers. It is created last because it depends on Printers, the table with the most
            // references.
            migrationBuilder.CreateTable(
                name: "PrinterPrintJobs",
                columns: table => new
                {
                    PrinterPrintJobId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PrintJobId = table.Column<int>(type: "INTEGER", nullable: true),
                    PrinterId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // A print job can be linked to many printers and a printer to many jobs. No
                    // uniqueness on the pair is enforced.
                    table.PrimaryKey("PK_PrinterPrintJobs", x => x.PrinterPrintJobId);
                    table.ForeignKey(
                        name: "FK_PrinterPrintJobs_PrintJobs_PrintJobId",
                        column: x => x.PrintJobId,
                        principalTable: "PrintJobs",
                        principalColumn: "PrintJobId");
                    table.ForeignKey(
                        name: "FK_PrinterPrintJobs_Printers_PrinterId",
                        column: x => x.PrinterId,
                        principalTable: "Printers",
                        principalColumn: "PrinterId");
                });
            // The indexes are added after all tables exist. SQLite does not index foreign-key
            // columns on its own, so each of these speeds up joins and the parent-row checks made
            // on delete. This unique index turns the scale-to-spool reference into one-to-one,
            // with at most one scale per spool.
            migrationBuilder.CreateIndex(
                name: "IX_FilamentScales_FilamentSpoolId",
                table: "FilamentScales",
                column: "FilamentSpoolId",
                unique: true);

            // This index and the next are non-unique, so many spools can share one position or one
            // type.
            migrationBuilder.CreateIndex(
                name: "IX_FilamentSpools_FilamentStorePositionId",
                table: "FilamentSpools",
                column: "FilamentStorePositionId");

            migrationBuilder.CreateIndex(
                name: "IX_FilamentSpools_FilamentTypeId",
                table: "FilamentSpools",
                column: "FilamentTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_FilamentStorePositions_FilamentStoreId",
                table: "FilamentStorePositions",
                column: "FilamentStoreId");

            // The two link-table indexes serve lookups from either side: all jobs for a file, or
            // all files for a job.
            migrationBuilder.CreateIndex(
                name: "IX_JobFilePrintJobs_JobFileId",
                table: "JobFilePrintJobs",
                column: "JobFileId");

            migrationBuilder.CreateIndex(
                name: "IX_JobFilePrintJobs_PrintJobId",
                table: "JobFilePrintJobs",
                column: "PrintJobId");

            migrationBuilder.CreateIndex(
                name: "IX_JobFiles_FileGroupId",
                table: "JobFiles",
                column: "FileGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_JobFiles_PrinterGroupId",
                table: "JobFiles",
                column: "PrinterGroupId");

            // As with JobFilePrintJobs, both PrinterPrintJobs columns get an index so queries by
            // printer and by job each avoid a full scan.
            migrationBuilder.CreateIndex(
                name: "IX_PrinterPrintJobs_PrinterId",
                table: "PrinterPrintJobs",
                column: "PrinterId");

            migrationBuilder.CreateIndex(
                name: "IX_PrinterPrintJobs_PrintJobId",
                table: "PrinterPrintJobs",
                column: "PrintJobId");

            // The six Printers indexes match its six foreign keys. Only the FilamentSpoolId one is
            // unique.
            migrationBuilder.CreateIndex(
                name: "IX_Printers_CamId",
                table: "Printers",
                column: "CamId");

            migrationBuilder.CreateIndex(
                name: "IX_Printers_FilamentScaleId",
                table: "Printers",
                column: "FilamentScaleId");

            // unique: true is what keeps one spool from being loaded into two printers at once.
            migrationBuilder.CreateIndex(
                name: "IX_Printers_FilamentSpoolId",
                table: "Printers",
                column: "FilamentSpoolId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Printers_LineManagerId",
                table: "Printers",
                column: "LineManagerId");

            migrationBuilder.CreateIndex(
                name: "IX_Printers_PowerId",
                table: "Printers",
                column: "PowerId");

            migrationBuilder.CreateIndex(
                name: "IX_Printers_PrinterGroupId",
                table: "Printers",
                column: "PrinterGroupId");

            // This is the last index. StorePositions.FilamentSpoolId stays non-unique, unlike the
            // same column on FilamentScales and Printers.
            migrationBuilder.CreateIndex(
                name: "IX_StorePositions_FilamentSpoolId",
                table: "StorePositions",
                column: "FilamentSpoolId");
        }


        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down removes tables that others depend on only after their dependents are gone. The
            // two link tables and Printers go before PrintJobs, JobFiles and the tables Printers
            // references. Dropping a table also drops its indexes, so no separate DropIndex calls
            // are needed.
            migrationBuilder.DropTable(
                name: "JobFilePrintJobs");

            migrationBuilder.DropTable(
                name: "Mandants");

            // PrinterPrintJobs must go before Printers and PrintJobs, because it holds foreign
            // keys to both.
            migrationBuilder.DropTable(
                name: "PrinterPrintJobs");

            migrationBuilder.DropTable(
                name: "StorePositions");

            migrationBuilder.DropTable(
                name: "Stores");

            // JobFiles is dropped before FileGroups and PrinterGroups, which it references, and
            // after JobFilePrintJobs, which references it.
            migrationBuilder.DropTable(
                name: "JobFiles");

            // Printers goes before FilamentScales, Cams, LineManagers, Powers, PrinterGroups and
            // FilamentSpools, all of which it references. PrinterPrintJobs, its only dependent, is
            // already gone.
            migrationBuilder.DropTable(
                name: "Printers");

            // FilamentScales has to be removed before FilamentSpools, because each scale row
            // points at a spool.
            migrationBuilder.DropTable(
                name: "FilamentScales");

            migrationBuilder.DropTable(
                name: "PrintJobs");

            migrationBuilder.DropTable(
                name: "FileGroups");

            migrationBuilder.DropTable(
                name: "Cams");

            // FilamentSpools is dropped only once FilamentScales, Printers and StorePositions, its
            // three dependents, are gone.
            migrationBuilder.DropTable(
                name: "FilamentSpools");

            migrationBuilder.DropTable(
                name: "LineManagers");

            migrationBuilder.DropTable(
                name: "Powers");

            migrationBuilder.DropTable(
                name: "PrinterGroups");

            // FilamentStorePositions follows FilamentSpools and precedes FilamentStores, mirroring
            // the storage chain built in Up.
            migrationBuilder.DropTable(
                name: "FilamentStorePositions");

            migrationBuilder.DropTable(
                name: "FilamentTypes");

            // FilamentStores is dropped last because it is the root of the storage chain.
            // FilamentStorePositions was its only dependent and is already gone.
            migrationBuilder.DropTable(
                name: "FilamentStores");
        }
    }
}
