/*
 * Starts the application: it sets up Serilog, makes sure the data folders exist, imports a backup,
 * then builds the web host with Startup, applies database migrations and runs the host until it
 * shuts down. The logger is set up first because CreateHostBuilder sends all framework logging to
 * Serilog's static logger, so it has to exist before the host is built.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Entity;
using Model;
using Serilog;
using Serilog.Events;
using System;
using API;
using System.IO;
using Microsoft.EntityFrameworkCore;

namespace API;

public class Program
{
    public static void Main(string[] args)
    {
        // Anything below Warning is dropped; the file sink rolls over daily or at 1073741824 bytes
        // (1 GiB) and keeps 31 files.
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Warning()
            .WriteTo.Console(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
            .WriteTo.File(@"data/logs/log.txt",
                restrictedToMinimumLevel: LogEventLevel.Warning,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                fileSizeLimitBytes: 1073741824L,
                rollingInterval: RollingInterval.Day, retainedFileCountLimit: 31)
            .CreateLogger();

        // Folders are created relative to the application's base directory, not the working
        // directory.
        if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "/data"))
        {
            Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "/data");
        }

        if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "/data/files"))
        {
            Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "/data/files");
        }

        // The backup import runs before the host is built, and so before the migrations run.
        LocalBackend.Backup backup = new();
        backup.ImportBackup();


        var webHost = CreateHostBuilder(args).Build();
        Log.Warning("init startup please wait.");
        MigrateDatabase(webHost);
        webHost.Run();
    }

    /// <summary>
    /// Uses the Startup class for services and the request pipeline, and leaves Serilog as the only
    /// logging provider.
    /// </summary>
    public static IHostBuilder CreateHostBuilder(string[] args) =>
        Host.CreateDefaultBuilder(args)
        .ConfigureLogging((context, logging) =>
        {
            logging.ClearProviders(); // Entfernt alle Standard-Logger
            logging.AddSerilog(); // Sorgt dafür, dass alle Logs über Serilog verarbeitet werden
        })
        .ConfigureWebHostDefaults(webBuilder =>
        {
            webBuilder.UseStartup<Startup>();
        });

    /// <summary>
    /// Runs the migrations in a service scope, because AddDbContext registers DataContext as
    /// scoped; exceptions are logged and not rethrown, so Main goes on to Run.
    /// </summary>
    private static async void MigrateDatabase(IHost host)
    {
        using var scope = host.Services.CreateScope();
        var services = scope.ServiceProvider;

        try
        {
            var context = services.GetRequiredService<DataContext>();
            context.Database.Migrate();
            await context.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            var logger = services.GetRequiredService<ILogger<Program>>();
            logger.LogError(ex, "An error occurred creating the DB.");
        }
    }
}
