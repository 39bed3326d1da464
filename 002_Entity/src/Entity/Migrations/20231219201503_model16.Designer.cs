#pragma warning disable SYSLIB1054, CA1814, CA1861, IDE0060, CA1505
namespace Entity.Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Model;
    using System;

    /// <summary>Represents migration</summary>
    [DbContext(typeof(DataContext))]
    [Migration("20231219201503_model16")]
    public partial class model16 : Migration
    {
        /// <summary>Builds target model</summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            _ = modelBuilder.HasAnnotation("ProductVersion", "6.0.16");
            _ = modelBuilder.Entity("Model.Cam", b =>
                {
                    _ = b.Property<int>("CamId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("Activ")
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("FramesSec")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("Index")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("Mirror")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Path")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("ScalH")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("ScalW")
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("CamId");
                    _ = b.ToTable("Cams");
                });
            _ = modelBuilder.Entity("Model.FilamentScale", b =>
                {
                    _ = b.Property<int>("FilamentScaleId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Description")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<int?>("FilamentSpoolId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("FilamentScaleId");
                    _ = b.HasIndex("FilamentSpoolId")
                        .IsUnique();
                    _ = b.ToTable("FilamentScales");
                });
            _ = modelBuilder.Entity("Model.FilamentSpool", b =>
                {
                    _ = b.Property<int>("FilamentSpoolId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("FilamentScaleId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("FilamentStorePositionId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("FilamentTypeId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Identifier")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<string>("Info")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<double?>("Length")
                        .HasPrecision(3)
                        .HasColumnType("REAL");
                    _ = b.Property<double?>("LengthTotal")
                        .HasColumnType("REAL");
                    _ = b.Property<string>("Nfc")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<int?>("PrinterId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.Property<double?>("Weight")
                        .HasColumnType("REAL");
                    _ = b.Property<double?>("WeightNew")
                        .HasPrecision(3)
                        .HasColumnType("REAL");
                    _ = b.Property<int?>("WeightOffset")
                        .HasPrecision(3)
                        .HasColumnType("INTEGER");
                    _ = b.HasKey("FilamentSpoolId");
                    _ = b.HasIndex("FilamentStorePositionId");
                    _ = b.HasIndex("FilamentTypeId");
                    _ = b.ToTable("FilamentSpools");
                });
            _ = modelBuilder.Entity("Model.FilamentStore", b =>
                {
                    _ = b.Property<int>("FilamentStoreId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Description")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("FilamentStoreId");
                    _ = b.ToTable("FilamentStores");
                });
            _ = modelBuilder.Entity("Model.FilamentStorePosition", b =>
                {
                    _ = b.Property<int>("FilamentStorePositionId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("FilamentStoreId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("Position")
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("FilamentStorePositionId");
                    _ = b.HasIndex("FilamentStoreId");
                    _ = b.ToTable("FilamentStorePositions");
                });
            _ = modelBuilder.Entity("Model.FilamentType", b =>
                {
                    _ = b.Property<int>("FilamentTypeId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("BadTemperature")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Color")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Description")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<decimal>("Diameter")
                        .HasColumnType("TEXT");
                    _ = b.Property<string>("Manufacturer")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("NozzleTemperature")
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("FilamentTypeId");
                    _ = b.ToTable("FilamentTypes");
                });
            _ = modelBuilder.Entity("Model.FileGroup", b =>
                {
                    _ = b.Property<int>("FileGroupId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Description")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Focus")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("FileGroupId");
                    _ = b.ToTable("FileGroups");
                });
            _ = modelBuilder.Entity("Model.JobFile", b =>
                {
                    _ = b.Property<int>("JobFileId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Checksum")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("FileGroupId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("PrinterGroupId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<long>("Size")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Thumb")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("JobFileId");
                    _ = b.HasIndex("FileGroupId");
                    _ = b.HasIndex("PrinterGroupId");
                    _ = b.ToTable("JobFiles");
                });
            _ = modelBuilder.Entity("Model.JobFilePrintJob", b =>
                {
                    _ = b.Property<int>("JobFilePrintJobId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("JobFileId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("PrintJobId")
                        .HasColumnType("INTEGER");
                    _ = b.HasKey("JobFilePrintJobId");
                    _ = b.HasIndex("JobFileId");
                    _ = b.HasIndex("PrintJobId");
                    _ = b.ToTable("JobFilePrintJobs");
                });
            _ = modelBuilder.Entity("Model.LineManager", b =>
                {
                    _ = b.Property<int>("LineManagerId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("GroupName")
                        .HasColumnType("TEXT");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("LineManagerId");
                    _ = b.ToTable("LineManagers");
                });
            _ = modelBuilder.Entity("Model.Mandant", b =>
                {
                    _ = b.Property<int>("MandantId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.HasKey("MandantId");
                    _ = b.ToTable("Mandants");
                });
            _ = modelBuilder.Entity("Model.Power", b =>
                {
                    _ = b.Property<int>("PowerId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("IP")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("PowerId");
                    _ = b.ToTable("Powers");
                });
            _ = modelBuilder.Entity("Model.Printer", b =>
                {
                    _ = b.Property<int>("PrinterId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("BambuAccCode")
                        .HasColumnType("TEXT");
                    _ = b.Property<string>("BambuSN")
                        .HasColumnType("TEXT");
                    _ = b.Property<int?>("Baud")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("CamId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("ComPort")
                        .HasColumnType("TEXT");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int?>("CurrentPrintJobId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("FilamentScaleId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("FilamentSpoolId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Image")
                        .HasColumnType("TEXT");
                    _ = b.Property<string>("Ip")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<int?>("LineManagerId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<decimal?>("Nozzle")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("PowerAutoOff")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("PowerAutoOffTemp")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("PowerId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("PrinterGroupId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("PrinterState")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("PrinterType")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Printername")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("SpaceDeep")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("SpaceHeight")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("SpaceWidth")
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("PrinterId");
                    _ = b.HasIndex("CamId");
                    _ = b.HasIndex("FilamentScaleId");
                    _ = b.HasIndex("FilamentSpoolId")
                        .IsUnique();
                    _ = b.HasIndex("LineManagerId");
                    _ = b.HasIndex("PowerId");
                    _ = b.HasIndex("PrinterGroupId");
                    _ = b.ToTable("Printers");
                });
            _ = modelBuilder.Entity("Model.PrinterGroup", b =>
                {
                    _ = b.Property<int>("PrinterGroupId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("PrinterGroupId");
                    _ = b.ToTable("PrinterGroups");
                });
            _ = modelBuilder.Entity("Model.PrinterPrintJob", b =>
                {
                    _ = b.Property<int>("PrinterPrintJobId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("PrintJobId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("PrinterId")
                        .HasColumnType("INTEGER");
                    _ = b.HasKey("PrinterPrintJobId");
                    _ = b.HasIndex("PrintJobId");
                    _ = b.HasIndex("PrinterId");
                    _ = b.ToTable("PrinterPrintJobs");
                });
            _ = modelBuilder.Entity("Model.PrintJob", b =>
                {
                    _ = b.Property<int>("PrintJobId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("Closed")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("CountFinished")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("CountStarted")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int>("CountTotal")
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime>("DeliveryDate")
                        .HasColumnType("TEXT");
                    _ = b.Property<string>("Description")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("IsFinished")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Prio")
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("PrintJobId");
                    _ = b.ToTable("PrintJobs");
                });
            _ = modelBuilder.Entity("Model.PrintJobLog", b =>
                {
                    _ = b.Property<int>("PrintJobLogId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<double?>("FilamentEnd")
                        .HasColumnType("REAL");
                    _ = b.Property<double?>("FilamentStart")
                        .HasColumnType("REAL");
                    _ = b.Property<double?>("PowerEnd")
                        .HasColumnType("REAL");
                    _ = b.Property<double?>("PowerStart")
                        .HasColumnType("REAL");
                    _ = b.Property<int?>("PrinterId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("TimeEnd")
                        .HasColumnType("TEXT");
                    _ = b.Property<DateTime?>("TimeStart")
                        .HasColumnType("TEXT");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("PrintJobLogId");
                    _ = b.HasIndex("PrinterId");
                    _ = b.ToTable("PrintJobLogs");
                });
            _ = modelBuilder.Entity("Model.Store", b =>
                {
                    _ = b.Property<int>("StoreId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("StoreId");
                    _ = b.ToTable("Stores");
                });
            _ = modelBuilder.Entity("Model.StorePosition", b =>
                {
                    _ = b.Property<int>("StorePositionId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Created")
                        .HasColumnType("TEXT");
                    _ = b.Property<int>("Delete")
                        .HasColumnType("INTEGER");
                    _ = b.Property<int?>("FilamentSpoolId")
                        .HasColumnType("INTEGER");
                    _ = b.Property<DateTime?>("Updated")
                        .HasColumnType("TEXT");
                    _ = b.HasKey("StorePositionId");
                    _ = b.HasIndex("FilamentSpoolId");
                    _ = b.ToTable("StorePositions");
                });
            _ = modelBuilder.Entity("Model.FilamentScale", b =>
                {
                    _ = b.HasOne("Model.FilamentSpool", "FilamentSpool")
                        .WithOne("FilamentScale")
                        .HasForeignKey("Model.FilamentScale", "FilamentSpoolId");
                    _ = b.Navigation("FilamentSpool");
                });
            _ = modelBuilder.Entity("Model.FilamentSpool", b =>
                {
                    _ = b.HasOne("Model.FilamentStorePosition", "FilamentStorePosition")
                        .WithMany("FilamentSpools")
                        .HasForeignKey("FilamentStorePositionId");
                    _ = b.HasOne("Model.FilamentType", "FilamentType")
                        .WithMany("FilamentSpools")
                        .HasForeignKey("FilamentTypeId");
                    _ = b.Navigation("FilamentStorePosition");
                    _ = b.Navigation("FilamentType");
                });
            _ = modelBuilder.Entity("Model.FilamentStorePosition", b =>
                {
                    _ = b.HasOne("Model.FilamentStore", "FilamentStore")
                        .WithMany("FilamentStorePositions")
                        .HasForeignKey("FilamentStoreId");
                    _ = b.Navigation("FilamentStore");
                });
            _ = modelBuilder.Entity("Model.JobFile", b =>
                {
                    _ = b.HasOne("Model.FileGroup", "FileGroup")
                        .WithMany("JobFiles")
                        .HasForeignKey("FileGroupId");
                    _ = b.HasOne("Model.PrinterGroup", "PrinterGroup")
                        .WithMany("JobFiles")
                        .HasForeignKey("PrinterGroupId");
                    _ = b.Navigation("FileGroup");
                    _ = b.Navigation("PrinterGroup");
                });
            _ = modelBuilder.Entity("Model.JobFilePrintJob", b =>
                {
                    _ = b.HasOne("Model.JobFile", "JobFile")
                        .WithMany("JobFilePrintJobs")
                        .HasForeignKey("JobFileId");
                    _ = b.HasOne("Model.PrintJob", "PrintJob")
                        .WithMany("JobFilePrintJobs")
                        .HasForeignKey("PrintJobId");
                    _ = b.Navigation("JobFile");
                    _ = b.Navigation("PrintJob");
                });
            _ = modelBuilder.Entity("Model.Printer", b =>
                {
                    _ = b.HasOne("Model.Cam", "Cam")
                        .WithMany()
                        .HasForeignKey("CamId");
                    _ = b.HasOne("Model.FilamentScale", "FilamentScale")
                        .WithMany()
                        .HasForeignKey("FilamentScaleId");
                    _ = b.HasOne("Model.FilamentSpool", "FilamentSpool")
                        .WithOne("Printer")
                        .HasForeignKey("Model.Printer", "FilamentSpoolId");
                    _ = b.HasOne("Model.LineManager", "LineManager")
                        .WithMany("Printers")
                        .HasForeignKey("LineManagerId");
                    _ = b.HasOne("Model.Power", "Power")
                        .WithMany()
                        .HasForeignKey("PowerId");
                    _ = b.HasOne("Model.PrinterGroup", "PrinterGroup")
                        .WithMany("Printers")
                        .HasForeignKey("PrinterGroupId");
                    _ = b.Navigation("Cam");
                    _ = b.Navigation("FilamentScale");
                    _ = b.Navigation("FilamentSpool");
                    _ = b.Navigation("LineManager");
                    _ = b.Navigation("Power");
                    _ = b.Navigation("PrinterGroup");
                });
            _ = modelBuilder.Entity("Model.PrinterPrintJob", b =>
                {
                    _ = b.HasOne("Model.PrintJob", "PrintJob")
                        .WithMany("PrinterPrintJobs")
                        .HasForeignKey("PrintJobId");
                    _ = b.HasOne("Model.Printer", "Printer")
                        .WithMany("PrinterPrintJobs")
                        .HasForeignKey("PrinterId");
                    _ = b.Navigation("PrintJob");
                    _ = b.Navigation("Printer");
                });
            _ = modelBuilder.Entity("Model.PrintJobLog", b =>
                {
                    _ = b.HasOne("Model.Printer", "Printer")
                        .WithMany()
                        .HasForeignKey("PrinterId");
                    _ = b.Navigation("Printer");
                });
            _ = modelBuilder.Entity("Model.StorePosition", b =>
                {
                    _ = b.HasOne("Model.FilamentSpool", "FilamentSpool")
                        .WithMany()
                        .HasForeignKey("FilamentSpoolId");
                    _ = b.Navigation("FilamentSpool");
                });
            _ = modelBuilder.Entity("Model.FilamentSpool", b =>
                {
                    _ = b.Navigation("FilamentScale");
                    _ = b.Navigation("Printer");
                });
            _ = modelBuilder.Entity("Model.FilamentStore", b =>
                {
                    _ = b.Navigation("FilamentStorePositions");
                });
            _ = modelBuilder.Entity("Model.FilamentStorePosition", b =>
                {
                    _ = b.Navigation("FilamentSpools");
                });
            _ = modelBuilder.Entity("Model.FilamentType", b =>
                {
                    _ = b.Navigation("FilamentSpools");
                });
            _ = modelBuilder.Entity("Model.FileGroup", b =>
                {
                    _ = b.Navigation("JobFiles");
                });
            _ = modelBuilder.Entity("Model.JobFile", b =>
                {
                    _ = b.Navigation("JobFilePrintJobs");
                });
            _ = modelBuilder.Entity("Model.LineManager", b =>
                {
                    _ = b.Navigation("Printers");
                });
            _ = modelBuilder.Entity("Model.Printer", b =>
                {
                    _ = b.Navigation("PrinterPrintJobs");
                });
            _ = modelBuilder.Entity("Model.PrinterGroup", b =>
                {
                    _ = b.Navigation("JobFiles");
                    _ = b.Navigation("Printers");
                });
            _ = modelBuilder.Entity("Model.PrintJob", b =>
                {
                    _ = b.Navigation("JobFilePrintJobs");
                    _ = b.Navigation("PrinterPrintJobs");
                });
#pragma warning restore 612, 618
        }
    }
}
