/*
 * Exercises the file, print job, log, line manager and humidity endpoints over HTTP and checks
 * their effects in the database, on disk and on MQTT. The tests run in the shared "App"
 * collection, so they share one running program and one database, and each test relies on the
 * state it builds itself. Focus is global state: creating a file group takes it, and the upload
 * test depends on that, while the error test removes it on purpose. Direct database inserts
 * through AppFixture.Db() set up rows that the API calls then read back.
 */
using System.Net;
using System.Net.Http.Headers;
using Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace API.Tests;

/// <summary>Jobs 10-18 of the REST API: files, print jobs, logs, line managers, humidity.</summary>
[Collection("App")]
public class FileJobTests
{
    private readonly AppFixture _app;
    public FileJobTests(AppFixture app) => _app = app;

    /// <summary>
    /// Sends one file as multipart form data under the field "fileTmp" with the name "part.gcode"
    /// to the upload route of the given printer group. Only the status code is returned. The name
    /// reappears in the MQTT upload message.
    /// </summary>
    private async Task<HttpStatusCode> Upload(int printerGroupId, string gcode)
    {
        var form = new MultipartFormDataContent();
        var file = new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(gcode));
        file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        form.Add(file, "fileTmp", "part.gcode");
        return (await _app.Http.PostAsync("/api/jobfiles/" + printerGroupId, form)).StatusCode;
    }

    [Fact]
    public async Task FileGroups_CreateTakesFocusAndFocusCanMoveOrBeRemoved()
    {
        var first = await _app.Post("/api/filegroups", new { name = "first" });
        var second = await _app.Post("/api/filegroups", new { name = "second" });
        // Single requires exactly one focused group and throws if there are none or several. That
        // makes each call also a check that focus is unique.
        int Focused() => AppFixture.Db().FileGroups.Single(x => x.Focus == 1).FileGroupId;
        // The group created last holds the focus.
        Assert.Equal((int)second["fileGroupId"], Focused());
        await _app.Post("/api/filegroup/focus", new { fileGroupId = first["fileGroupId"] });
        Assert.Equal((int)first["fileGroupId"], Focused());
        // An unknown group id must give NotFound and must leave the focus where it was, as checked
        // on the next line.
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Send(HttpMethod.Post, "/api/filegroup/focus", new { fileGroupId = 999999 })).Status);
        Assert.Equal((int)first["fileGroupId"], Focused());
        // The returned JSON is edited and sent back whole, so the PUT carries the group's own id.
        first["description"] = "d";
        await _app.Send(HttpMethod.Put, "/api/filegroups/" + first["fileGroupId"], first);
        Assert.Equal("d", (string)(await _app.Get("/api/filegroups/" + first["fileGroupId"]))["description"]);
        // After this call no group at all may be focused.
        await _app.Post("/api/filegroup/removefocus", new { });
        Assert.False(AppFixture.Db().FileGroups.Any(x => x.Focus == 1));
    }

    [Fact]
    public async Task JobFiles_UploadIntoFocusedGroupThenPrintJobForSelectedPrinters()
    {
        // Subscribes before the upload so the upload notice on info/fileupload is not missed.
        using var mqtt = await TestMqtt.Connect("info/fileupload");
        var group = await _app.Post("/api/printergroups", new { name = "UploadGroup" });
        int groupId = (int)group["printerGroupId"];
        var selected = await _app.Post("/api/printers", new { printername = "sel", printerGroupId = groupId });
        var other = await _app.Post("/api/printers", new { printername = "other", printerGroupId = groupId });
        // Creating this group moves the focus to it, so the upload below lands in it.
        var fileGroup = await _app.Post("/api/filegroups", new { name = "new" });

        Assert.Equal(HttpStatusCode.OK, await Upload(groupId, "G28\nG1 X10\n"));
        var info = mqtt.WaitFor("info/fileupload");
        int jobFileId = (int)info["JobFileId"];
        Assert.Equal("part.gcode", (string)info["Name"]);
        // The stored name is printer group id and job file id joined by an underscore. The gcode
        // route and the print queue test use the same name.
        var path = Path.Combine(AppFixture.BaseDir, "data", "files", $"{groupId}_{jobFileId}.gcode");
        Assert.Equal("G28\nG1 X10\n", File.ReadAllText(path));
        // The checksum saved in the database must equal the MD5 that the helper computes from the
        // written file.
        Assert.Equal(new LocalBackend.Helper().checkMD5(path), AppFixture.Db().JobFiles.Single(x => x.JobFileId == jobFileId).Checksum);

        await _app.Post("/api/jobfiles/thumb", new { jobFileId, thumb = "img" });
        Assert.Equal("img", (string)(await _app.Get("/api/jobfiles")).Single(j => (int)j["jobFileId"] == jobFileId)["thumb"]);
        // Reads the file back through the gcode route using that same stored name.
        Assert.Equal("G28\nG1 X10\n", (string)(await _app.Post($"/api/gcode?name={groupId}_{jobFileId}.gcode", new { }))["code"]);

        var listed = (await _app.Get("/api/filegroups")).Single(f => (int)f["fileGroupId"] == (int)fileGroup["fileGroupId"]);
        var jobFile = listed["jobFiles"].Single();
        // Marks only the chosen printer as selected in the listed JSON. The whole file group is
        // then posted as the print job request.
        foreach (var p in jobFile["printerGroup"]["printers"]) p["selected"] = (int)p["printerId"] == (int)selected["printerId"] ? 1 : 0;
        Assert.Equal(HttpStatusCode.OK, (await _app.Send(HttpMethod.Post, "/api/filegroup/printjob", new { printJob = new { countTotal = 3 }, fileGroup = listed })).Status);
        using (var db = AppFixture.Db())
        {
            var link = db.JobFilePrintJobs.Single(x => x.JobFileId == jobFileId);
            Assert.Equal(3, db.PrintJobs.Single(x => x.PrintJobId == link.PrintJobId).CountTotal);
            // Single also proves that only the selected printer, and not "other", was linked to
            // the new job.
            Assert.Equal((int)selected["printerId"], db.PrinterPrintJobs.Single(x => x.PrintJobId == link.PrintJobId).PrinterId);
        }

        var shared = await _app.Get("/api/shared/printergroup/" + fileGroup["fileGroupId"]);
        Assert.Equal(jobFileId, (int)shared.Single(g => (int)g["printerGroupId"] == groupId)["jobFiles"].Single()["jobFileId"]);
        // Creating the print job leaves the file group focused.
        Assert.Equal(1, AppFixture.Db().FileGroups.Single(x => x.FileGroupId == (int)fileGroup["fileGroupId"]).Focus);

        // Deleting the group must also remove its job files from the job file list.
        Assert.Equal(HttpStatusCode.NoContent, (await _app.Send(HttpMethod.Delete, "/api/filegroups/" + fileGroup["fileGroupId"])).Status);
        Assert.DoesNotContain(await _app.Get("/api/filegroups"), f => (int)f["fileGroupId"] == (int)fileGroup["fileGroupId"]);
        Assert.DoesNotContain(await _app.Get("/api/jobfiles"), j => (int)j["jobFileId"] == jobFileId);
    }

    [Fact]
    public async Task PrintJobs_ListByFinishedSetStatusUpdateDelete()
    {
        using var db = AppFixture.Db();
        var job = new PrintJob { Name = "listed", CountTotal = 1 };
        // One SaveChanges stores the whole graph: the job, its link, the file and the file group.
        // After it, job.PrintJobId holds the new key.
        db.Add(new JobFilePrintJob { PrintJob = job, JobFile = new JobFile { FileGroup = new FileGroup { Name = "fg" } } });
        await db.SaveChangesAsync();
        Assert.Contains(await _app.Get("/api/printjobs?finished=0"), j => (int)j["printJobId"] == job.PrintJobId);
        // Marking the job finished moves it from the finished=0 list to the finished=1 list. The
        // unfiltered list shows it either way.
        await _app.Post("/api/printjob/setstatus", new { printJobId = job.PrintJobId, isFinished = 1 });
        Assert.DoesNotContain(await _app.Get("/api/printjobs?finished=0"), j => (int)j["printJobId"] == job.PrintJobId);
        Assert.Contains(await _app.Get("/api/printjobs?finished=1"), j => (int)j["printJobId"] == job.PrintJobId);
        Assert.Contains(await _app.Get("/api/printjobs"), j => (int)j["printJobId"] == job.PrintJobId);

        var created = await _app.Post("/api/printjob", new { name = "new job", countTotal = 2 });
        created["prio"] = 4;
        await _app.Send(HttpMethod.Put, "/api/printjob/" + created["printJobId"], created);
        Assert.Equal(4, (int)(await _app.Get("/api/printjob/" + created["printJobId"]))["prio"]);
        Assert.Equal(HttpStatusCode.NoContent, (await _app.Send(HttpMethod.Delete, "/api/printjob/" + created["printJobId"])).Status);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Send(HttpMethod.Get, "/api/printjob/" + created["printJobId"])).Status);
    }

    [Fact]
    public async Task PrinterPrintJobs_Crud()
    {
        // Creates a job with no printer, so the link below starts without a printerId.
        var job = await _app.Post("/api/printjob", new { name = "ppj" });
        var link = await _app.Post("/api/printerprintjobs", new { printJobId = job["printJobId"] });
        int id = (int)link["printerPrintJobId"];
        Assert.Contains(await _app.Get("/api/printerprintjobs"), l => (int)l["printerPrintJobId"] == id);
        var printer = await _app.Post("/api/printers", new { printername = "ppj" });
        link["printerId"] = printer["printerId"];
        await _app.Send(HttpMethod.Put, "/api/printerprintjobs/" + id, link);
        Assert.Equal((int)printer["printerId"], (int)(await _app.Get("/api/printerprintjobs/" + id))["printerId"]);
        await _app.Send(HttpMethod.Delete, "/api/printerprintjobs/" + id);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Send(HttpMethod.Get, "/api/printerprintjobs/" + id)).Status);
    }

    [Fact]
    public async Task PrintJobLogs_LastTenByIdAndLastOfPrinter()
    {
        using var db = AppFixture.Db();
        var printer = new Printer { Printername = "logged" };
        db.Add(printer);
        await db.SaveChangesAsync();
        // Saving after each insert gives the logs ascending ids in insert order. The log with the
        // highest id therefore has FilamentStart 11.
        for (int i = 0; i < 12; i++)
        {
            db.Add(new PrintJobLog { PrinterId = printer.PrinterId, FilamentStart = i });
            await db.SaveChangesAsync();
        }
        var last = db.PrintJobLogs.OrderBy(x => x.PrintJobLogId).Last();
        // Twelve logs exist, and more may come from other tests, yet the list is expected to hold
        // exactly ten.
        Assert.Equal(10, (await _app.Get("/api/printjoblogs")).Count());
        // The value 11 traces back to the last pass of the loop, where i was 11.
        Assert.Equal(11, (double)(await _app.Get("/api/printjoblogs/" + last.PrintJobLogId))["filamentStart"]);
        Assert.Equal(last.PrintJobLogId, (int)(await _app.Get("/api/printjoblogs/lastbyprinter/" + printer.PrinterId))["printJobLogId"]);
    }

    [Fact]
    public async Task LineManagers_TenMadeThenCrud()
    {
        // Three posts alone do not reach ten, so the exact count of ten is asserted against the
        // whole shared table.
        for (int i = 0; i < 3; i++) await _app.Post("/api/linemanager", new { groupName = "early" });
        Assert.Equal(10, (await _app.Get("/api/linemanagers")).Count());
        var lm = await _app.Post("/api/linemanager", new { groupName = "Line A" });
        int id = (int)lm["lineManagerId"];
        lm["groupName"] = "Line B";
        await _app.Send(HttpMethod.Put, "/api/linemanager/" + id, lm);
        Assert.Equal("Line B", (string)(await _app.Get("/api/linemanager/" + id))["groupName"]);
        await _app.Send(HttpMethod.Delete, "/api/linemanager/" + id);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Send(HttpMethod.Get, "/api/linemanager/" + id)).Status);
    }

    [Fact]
    public async Task Humidity_UpdatesSpoolsAndRecordsHistory()
    {
        using (var db = AppFixture.Db())
        {
            // The spool is matched by Identifier "909". That same string is the key in the
            // humidity and history routes below.
            db.Add(new FilamentSpool { Nfc = "dry", Identifier = "909" });
            await db.SaveChangesAsync();
        }
        Assert.Equal(HttpStatusCode.OK, (await _app.Send(HttpMethod.Post, "/api/humidity", new { identifier = "909", humidity = 41.5, temperature = 22.0, power = 3.0 })).Status);
        // Posting a reading writes the humidity onto the spool itself and also adds a history row.
        Assert.Equal(41.5, AppFixture.Db().FilamentSpools.Single(x => x.Identifier == "909").Humidity);
        Assert.Equal(41.5, (double)(await _app.Get("/api/humidity/909")).Single()["humidity"]);
        Assert.Equal(22.0, (double)(await _app.Get("/api/filamenthumiditys?id=909")).Single()["temperature"]);
        // Deleting by identifier must empty that spool's history.
        await _app.Send(HttpMethod.Delete, "/api/filamenthumiditys/909");
        Assert.Empty(await _app.Get("/api/filamenthumiditys?id=909"));
    }

    [Fact]
    public async Task ErrorPaths_MismatchUnknownOutsideAndNoFocus()
    {
        // A PUT with an empty body to id 1 carries no id that matches the route, and each resource
        // must reject it with BadRequest.
        foreach (var resource in new[] { "printers", "printergroups", "cams", "filamenttypes", "filamentspools", "filamentscales", "filegroups", "printjob", "printerprintjobs", "linemanager" })
        {
            Assert.Equal(HttpStatusCode.BadRequest, (await _app.Send(HttpMethod.Put, $"/api/{resource}/1", new { })).Status);
            Assert.Equal(HttpStatusCode.NotFound, (await _app.Send(HttpMethod.Get, $"/api/{resource}/999999")).Status);
        }
        // A name that climbs out of the files folder must give NotFound.
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Send(HttpMethod.Post, "/api/gcode?name=../data.db", new { })).Status);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Send(HttpMethod.Post, "/api/printer/free", new { printerId = 999999 })).Status);
        // With no group focused, an upload must fail with BadRequest, even for an existing printer
        // group id.
        await _app.Post("/api/filegroup/removefocus", new { });
        Assert.Equal(HttpStatusCode.BadRequest, await Upload(1, "G28"));
    }
}
