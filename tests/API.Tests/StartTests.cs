/*
 * Checks that start-up created the files folder, built every table, added seven settings, accepts
 * MQTT connections, serves the root page, and enforces the token gate. Migrations are tested on a
 * throwaway database file.
 */
using System.Net;
using LocalBackend.Middleware;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Model;
using Xunit;

namespace API.Tests;

[Collection("App")]
public class StartTests
{
    private readonly AppFixture _app;
    public StartTests(AppFixture app) => _app = app;

    [Fact]
    public async Task Start_MigratesSeedsServesBrokerAndGate()
    {
        Assert.True(Directory.Exists(Path.Combine(AppFixture.BaseDir, "data", "files")));
        using var db = AppFixture.Db();
        // SqlQueryRaw of a scalar type needs the column to be named Value.
        var tables = db.Database.SqlQueryRaw<string>("SELECT name AS Value FROM sqlite_master WHERE type = 'table'").ToList();
        foreach (var entity in db.Model.GetEntityTypes()) Assert.Contains(entity.GetTableName(), tables);
        AppFixture.WaitFor(() => AppFixture.Db().Settings.Count() == 7);
        Assert.Equal("0.35", db.Settings.Single(x => x.Type == EnumSettings.CostHour).Value);

        using var mqtt = await TestMqtt.Connect();

        var page = await _app.Http.GetStringAsync("/");
        Assert.Contains("frontend is a separate program", page);

        // Clearing the token shuts requests out. The finally block restores "test" so the other
        // tests in the shared collection still get through.
        ControlMiddleware.Token = null;
        try
        {
            Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Http.GetAsync("/api/printers")).StatusCode);
        }
        finally
        {
            ControlMiddleware.Token = "test";
        }
    }

    [Fact]
    public void Migrations_RollBackToTheLastButOneAndApplyAgain()
    {
        using var db = AppFixture.Db();
        // A fresh temporary file keeps the rollback away from the shared test database.
        db.Database.SetConnectionString($"Data Source={Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))}.db");
        db.Database.Migrate();
        db.Add(new Printer { Printername = "kept" });
        db.SaveChanges();
        // Rolls back to the named migration, then reapplies all migrations. The printer row must
        // survive both steps.
        db.GetService<IMigrator>().Migrate("20231219201503_model16");
        db.Database.Migrate();
        Assert.Equal("kept", db.Printers.AsNoTracking().Single().Printername);
    }
}
