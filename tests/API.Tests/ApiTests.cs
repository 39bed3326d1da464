using System.Net;
using System.Net.Http.Headers;
using LocalBackend.Middleware;
using Microsoft.EntityFrameworkCore;
using Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace API.Tests;

/// <summary>Jobs 2-18 of the REST API, over HTTP on the started program.</summary>
[Collection("App")]
public class ApiTests
{
    private readonly AppFixture _app;
    public ApiTests(AppFixture app) => _app = app;

    private static string Jwt(long exp) =>
        "e30." + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("{\"exp\":" + exp + "}")).TrimEnd('=') + ".sig";

    [Fact]
    public async Task LicenceGate_RefusesUntilATokenIsAccepted()
    {
        ControlMiddleware.Token = null;
        try
        {
            Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Send(HttpMethod.Get, "/api/filamenttypes")).Status);
            Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Send(HttpMethod.Get, "/api/version?token=not-a-jwt")).Status);
            Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Send(HttpMethod.Get, "/api/version?token=" + Jwt(1000))).Status);
            Assert.Null(ControlMiddleware.Token);
            var backup = await _app.Http.GetAsync("/api/backup/create");
            Assert.Equal(HttpStatusCode.OK, backup.StatusCode);
            Assert.Equal("application/zip", backup.Content.Headers.ContentType.MediaType);
        }
        finally
        {
            ControlMiddleware.Token = "test";
        }
    }

    [Fact]
    public async Task Printers_CreateListGetUpdateSoftDelete()
    {
        var printer = await _app.Post("/api/printers", new { printername = "P1", ip = "127.0.0.1:1" });
        int id = (int)printer["printerId"];
        Assert.Contains(await _app.Get("/api/printers"), p => (int)p["printerId"] == id);
        printer["printername"] = "P1b";
        Assert.Equal(HttpStatusCode.NoContent, (await _app.Send(HttpMethod.Put, "/api/printers/" + id, printer)).Status);
        Assert.Equal("P1b", (string)(await _app.Get("/api/printers/" + id))["printername"]);

        var job = await _app.Post("/api/printjob", new { name = "J" });
        Assert.Equal(HttpStatusCode.OK, (await _app.Send(HttpMethod.Post, "/api/printer/setprintjob", new { printerId = id, printJobId = (int)job["printJobId"] })).Status);
        Assert.Equal((int)job["printJobId"], AppFixture.Db().Printers.Single(x => x.PrinterId == id).CurrentPrintJobId);

        Assert.Equal(HttpStatusCode.NoContent, (await _app.Send(HttpMethod.Delete, "/api/printers/" + id)).Status);
        Assert.DoesNotContain(await _app.Get("/api/printers"), p => (int)p["printerId"] == id);
        Assert.Equal(IsDeleted.YES, AppFixture.Db().Printers.IgnoreQueryFilters().Single(x => x.PrinterId == id).Delete);
    }

    [Fact]
    public async Task BambuPrinterFree_SendsState40()
    {
        using var mqtt = await TestMqtt.Connect("printer/+/datain/state");
        using var db = AppFixture.Db();
        var printer = new Printer { Printername = "Bambu", PrinterType = PrinterType.Bambu };
        db.Add(printer);
        await db.SaveChangesAsync();
        Assert.Equal(HttpStatusCode.OK, (await _app.Send(HttpMethod.Post, "/api/printer/free", new { printerId = printer.PrinterId })).Status);
        Assert.Equal(40, (int)mqtt.WaitFor($"printer/{printer.PrinterId}/datain/state"));
    }

    [Fact]
    public async Task PrinterGroups_ListWithPrintersAndSoftDelete()
    {
        var group = await _app.Post("/api/printergroups", new { name = "G" });
        int id = (int)group["printerGroupId"];
        await _app.Post("/api/printers", new { printername = "InGroup", printerGroupId = id });
        var listed = (await _app.Get("/api/printergroups")).Single(g => (int)g["printerGroupId"] == id);
        Assert.Equal("InGroup", (string)listed["printers"].Single()["printername"]);
        group["name"] = "G2";
        await _app.Send(HttpMethod.Put, "/api/printergroups/" + id, group);
        Assert.Equal("G2", (string)(await _app.Get("/api/printergroups/" + id))["name"]);
        await _app.Send(HttpMethod.Delete, "/api/printergroups/" + id);
        Assert.DoesNotContain(await _app.Get("/api/printergroups"), g => (int)g["printerGroupId"] == id);
    }

    [Fact]
    public async Task Cams_CreateReturnsExistingPathAndDeleteUnlinksPrinters()
    {
        var cam = await _app.Post("/api/cams", new { path = "/dev/video7" });
        Assert.Equal((int)cam["camId"], (int)(await _app.Post("/api/cams", new { path = "/dev/video7" }))["camId"]);
        int id = (int)cam["camId"];
        cam["mirror"] = 1;
        await _app.Send(HttpMethod.Put, "/api/cams/" + id, cam);
        Assert.Equal(1, (int)(await _app.Get("/api/cams/" + id))["mirror"]);
        var printer = await _app.Post("/api/printers", new { printername = "WithCam", camId = id });
        Assert.Equal(HttpStatusCode.OK, (await _app.Send(HttpMethod.Delete, "/api/cams/" + id)).Status);
        Assert.Null(AppFixture.Db().Printers.Single(x => x.PrinterId == (int)printer["printerId"]).CamId);
        Assert.DoesNotContain(await _app.Get("/api/cams"), c => (int)c["camId"] == id);
    }

    [Fact]
    public async Task FilamentTypes_ListByManufacturerAndSoftDelete()
    {
        var b = await _app.Post("/api/filamenttypes", new { manufacturer = "Zeta", description = "PLA" });
        var a = await _app.Post("/api/filamenttypes", new { manufacturer = "Alpha", description = "PETG" });
        var names = (await _app.Get("/api/filamenttypes")).Select(t => (string)t["manufacturer"]).ToList();
        Assert.True(names.IndexOf("Alpha") < names.IndexOf("Zeta"));
        a["color"] = "red";
        await _app.Send(HttpMethod.Put, "/api/filamenttypes/" + a["filamentTypeId"], a);
        Assert.Equal("red", (string)(await _app.Get("/api/filamenttypes/" + a["filamentTypeId"]))["color"]);
        await _app.Send(HttpMethod.Delete, "/api/filamenttypes/" + b["filamentTypeId"]);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Send(HttpMethod.Get, "/api/filamenttypes/" + b["filamentTypeId"])).Status);
    }

    [Fact]
    public async Task FilamentSpools_ListFilterUpdateSendsToScaleAndSoftDelete()
    {
        using var mqtt = await TestMqtt.Connect("scale/+/datain/spool");
        var type = await _app.Post("/api/filamenttypes", new { manufacturer = "M", color = "blue" });
        var scale = await _app.Post("/api/filamentscales", new { description = "spoolscale" });
        var spool = await _app.Post("/api/filamentspools", new { nfc = "nfc-7", identifier = "17", weightOffset = 5, filamentTypeId = type["filamentTypeId"] });
        int id = (int)spool["filamentSpoolId"];
        Assert.Equal(id, (int)(await _app.Get("/api/filamentspools?nfc=nfc-7")).Single()["filamentSpoolId"]);
        Assert.Contains(await _app.Get("/api/filamentspools/list"), s => (int)s["filamentSpoolId"] == id);
        Assert.Equal("M", (string)(await _app.Get("/api/filamentspools/" + id))["filamentType"]["manufacturer"]);

        await _app.Post("/api/filamentspool/booking", new { filamentSpool = new { filamentSpoolId = id }, filamentScale = scale, filamentStorePosition = new { }, printer = new { } });
        spool = await _app.Get("/api/filamentspools/" + id);
        Assert.Equal((int)scale["filamentScaleId"], (int)spool["filamentScaleId"]);
        spool["filamentType"] = null;
        Assert.Equal(HttpStatusCode.NoContent, (await _app.Send(HttpMethod.Put, "/api/filamentspools/" + id, spool)).Status);
        var sent = mqtt.WaitFor("scale/spoolscale/datain/spool");
        Assert.Equal(17, (int)sent["identifier"]);
        Assert.Equal(5, (int)sent["offset"]);

        await _app.Send(HttpMethod.Delete, "/api/filamentspools/" + id);
        Assert.Empty(await _app.Get("/api/filamentspools?nfc=nfc-7"));
    }

    [Fact]
    public async Task SpoolBooking_MovesSpoolBetweenScaleStoreAndPrinter()
    {
        using var db = AppFixture.Db();
        var position = new FilamentStorePosition { Position = 1, FilamentStore = new FilamentStore { Description = "Shelf" } };
        var spool = new FilamentSpool { Nfc = "book", Identifier = "1" };
        var scale = new FilamentScale { Description = "bookscale" };
        var printer = new Printer { Printername = "BookPrinter" };
        db.AddRange(position, spool, scale, printer);
        await db.SaveChangesAsync();
        object Booking(int scaleId, int positionId, int printerId) => new
        {
            filamentSpool = new { filamentSpoolId = spool.FilamentSpoolId },
            filamentScale = new { filamentScaleId = scaleId },
            filamentStorePosition = new { filamentStorePositionId = positionId },
            printer = new { printerId = printerId },
        };

        Assert.Equal(HttpStatusCode.OK, (await _app.Send(HttpMethod.Post, "/api/filamentspool/booking", Booking(0, position.FilamentStorePositionId, 0))).Status);
        Assert.Equal(position.FilamentStorePositionId, AppFixture.Db().FilamentSpools.Single(x => x.FilamentSpoolId == spool.FilamentSpoolId).FilamentStorePositionId);

        await _app.Send(HttpMethod.Post, "/api/filamentspool/booking", Booking(scale.FilamentScaleId, 0, 0));
        using (var check = AppFixture.Db())
        {
            var s = check.FilamentSpools.Single(x => x.FilamentSpoolId == spool.FilamentSpoolId);
            Assert.Null(s.FilamentStorePositionId);
            Assert.Equal(scale.FilamentScaleId, s.FilamentScaleId);
            Assert.Equal(spool.FilamentSpoolId, check.FilamentScales.Single(x => x.FilamentScaleId == scale.FilamentScaleId).FilamentSpoolId);
        }

        await _app.Send(HttpMethod.Post, "/api/filamentspool/booking", Booking(0, 0, printer.PrinterId));
        using (var check = AppFixture.Db())
        {
            Assert.Null(check.FilamentScales.Single(x => x.FilamentScaleId == scale.FilamentScaleId).FilamentSpoolId);
            Assert.Equal(spool.FilamentSpoolId, check.Printers.Single(x => x.PrinterId == printer.PrinterId).FilamentSpoolId);
            Assert.Equal(printer.PrinterId, check.FilamentSpools.Single(x => x.FilamentSpoolId == spool.FilamentSpoolId).PrinterId);
        }
    }

    [Fact]
    public async Task FilamentScales_HistoryAndSoftDeleteUnlinksSpoolsAndPrinters()
    {
        var scale = await _app.Post("/api/filamentscales", new { description = "delscale" });
        int id = (int)scale["filamentScaleId"];
        scale["description"] = "delscale2";
        await _app.Send(HttpMethod.Put, "/api/filamentscales/" + id, scale);
        Assert.Equal("delscale2", (string)(await _app.Get("/api/filamentscales/" + id))["description"]);
        Assert.Empty(await _app.Get("/api/filamentscales/history/unknown"));
        using (var db = AppFixture.Db())
        {
            db.Add(new FilamentSpool { Nfc = "onscale", FilamentScaleId = id });
            db.Add(new Printer { Printername = "ScalePrinter", FilamentScaleId = id, FilamentScale2Id = id });
            await db.SaveChangesAsync();
        }
        Assert.Equal(HttpStatusCode.NoContent, (await _app.Send(HttpMethod.Delete, "/api/filamentscales/" + id)).Status);
        Assert.DoesNotContain(await _app.Get("/api/filamentscales"), s => (int)s["filamentScaleId"] == id);
        using var check = AppFixture.Db();
        Assert.Null(check.FilamentSpools.Single(x => x.Nfc == "onscale").FilamentScaleId);
        var p = check.Printers.Single(x => x.Printername == "ScalePrinter");
        Assert.Null(p.FilamentScaleId);
        Assert.Null(p.FilamentScale2Id);
    }
}
