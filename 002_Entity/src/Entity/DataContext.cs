/*
 * Provides the Entity Framework Core context that maps the model types onto a SQLite database file
 * kept in a data folder under the application's base directory. The constructor fixes the file
 * path, and OnConfiguring builds the connection from it whenever the context is first used.
 * OnModelCreating sets two one-to-one links, decimal precision on spool measurements, and
 * soft-delete filters that hide flagged rows. SaveChangesAsync stamps Created and Updated on
 * pending entries before handing off to the base save.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Model;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Entity
{
    public class DataContext:DbContext
    {
        public DbSet<Printer> Printers { get; set; }
        public DbSet<FilamentType> FilamentTypes { get; set; }
        public DbSet<LineManager> LineManagers { get; set; }
        public DbSet<PrintJob> PrintJobs { get; set; }
        public DbSet<Mandant> Mandants { get; set; }
        public DbSet<Store> Stores { get; set; }
        public DbSet<StorePosition> StorePositions { get; set; }
        public DbSet<JobFile> JobFiles { get; set; }
        public DbSet<PrinterGroup> PrinterGroups { get; set; }
        public DbSet<FileGroup> FileGroups { get; set; }
        public DbSet<PrinterPrintJob> PrinterPrintJobs { get; set; }
        public DbSet<JobFilePrintJob> JobFilePrintJobs { get; set; }
        public DbSet<Cam> Cams { get; set; }
        public DbSet<Power> Powers { get; set; }
        public DbSet<PrintJobLog> PrintJobLogs { get; set; }
        public DbSet<Setting> Settings { get; set; }
        public DbSet<SpoolLog> SpoolLogs { get; set; }
        public DbSet<Tracking> Trackings { get; set; }
        public DbSet<FilamentHumidity> FilamentHumiditys { get; set; }
        public DbSet<FilamentScale> FilamentScales { get; set; }
        public DbSet<FilamentSpool> FilamentSpools { get; set; }
        public DbSet<FilamentStore> FilamentStores { get; set; }
        public DbSet<FilamentStorePosition> FilamentStorePositions { get; set; }


        /// <summary>
        /// Set once in the constructor and read by OnConfiguring, so every instance points at the
        /// same file.
        /// </summary>
        public string DbPath { get; }
        public DataContext() { DbPath = System.AppDomain.CurrentDomain.BaseDirectory + "/data/data.db"; }
        /// <summary>
        /// Sensitive data logging lets parameter values appear in logs and exception messages.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) => optionsBuilder.EnableSensitiveDataLogging(true).UseSqlite($"Data Source={DbPath}");
        //翻译filament spool 和 fileament scale的关系
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The foreign key sits on FilamentScale, so a scale points at its spool and not the
            // other way round.
            modelBuilder.Entity<FilamentSpool>().HasOne(a => a.FilamentScale).WithOne(a=>a.FilamentSpool).HasForeignKey<FilamentScale>(c=>c.FilamentSpoolId);
            // Here the Printer row carries FilamentSpoolId, making the printer the dependent side
            // of its spool link.
            modelBuilder.Entity<Printer>().HasOne(a => a.FilamentSpool).WithOne(a=>a.Printer).HasForeignKey<Printer>(c=>c.FilamentSpoolId);
            modelBuilder.Entity<FilamentSpool>().Property(x => x.Length).HasPrecision(3);
            modelBuilder.Entity<FilamentSpool>().Property(x => x.WeightNew).HasPrecision(3);
            modelBuilder.Entity<FilamentSpool>().Property(x => x.WeightOffset).HasPrecision(3);
            // Rows whose Delete flag is not NO are left out of every query on these types,
            // including loaded navigations, unless IgnoreQueryFilters is used.
            modelBuilder.Entity<PrintJob>().HasQueryFilter(c => c.Delete == IsDeleted.NO);
            modelBuilder.Entity<FileGroup>().HasQueryFilter(c => c.Delete == IsDeleted.NO);
            modelBuilder.Entity<JobFile>().HasQueryFilter(c => c.Delete == IsDeleted.NO);
            modelBuilder.Entity<LineManager>().HasQueryFilter(c => c.Delete == IsDeleted.NO);
            modelBuilder.Entity<Printer>().HasQueryFilter(c => c.Delete == IsDeleted.NO);
            modelBuilder.Entity<PrinterGroup>().HasQueryFilter(c => c.Delete == IsDeleted.NO);
            modelBuilder.Entity<Cam>().HasQueryFilter(c => c.Delete == IsDeleted.NO);
            modelBuilder.Entity<Power>().HasQueryFilter(c => c.Delete == IsDeleted.NO);
            modelBuilder.Entity<FilamentScale>().HasQueryFilter(c => c.Delete == IsDeleted.NO);
            modelBuilder.Entity<FilamentSpool>().HasQueryFilter(c => c.Delete == IsDeleted.NO);
            modelBuilder.Entity<FilamentStore>().HasQueryFilter(c => c.Delete == IsDeleted.NO);
            modelBuilder.Entity<FilamentType>().HasQueryFilter(c => c.Delete == IsDeleted.NO);
            modelBuilder.Entity<FilamentStorePosition>().HasQueryFilter(c => c.Delete == IsDeleted.NO);
        }

        /// <summary>
        /// Seconds since the Unix epoch in UTC, truncated by the cast, so 90.7 elapsed seconds
        /// gives 90.
        /// </summary>
        public static long UnixTimeNow() { return (long)((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds); }
        /// <summary>
        /// Only the async save path stamps times; synchronous SaveChanges is not overridden here.
        /// </summary>
        public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            // An entry without a Created or Updated property throws, and the empty catch swallows
            // it. This ends the pass, so later entries in that pass stay unstamped.
            try { ChangeTracker.Entries().Where(E => E.State == EntityState.Added).ToList().ForEach(E => { E.Property("Created").CurrentValue = DateTime.Now; E.Property("Updated").CurrentValue = DateTime.Now; }); }
            catch (Exception) { }
            // Modified entries only get Updated refreshed, which leaves Created at its stored
            // value.
            try { ChangeTracker.Entries().Where(E => E.State == EntityState.Modified).ToList().ForEach(E => { E.Property("Updated").CurrentValue = DateTime.Now; }); }
            catch (Exception) { }
            return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        }


    }
}
