using System.Diagnostics;
using Devices;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Model;
using Newtonsoft.Json.Linq;
using Xunit;
using DeviceStubs = Devices.Program;

namespace API.Tests;

/// <summary>The device stand-ins of stubs/Devices, started once beside the program (InfluxDB where the program looks for it).</summary>
public static class Stand
{
    public static readonly int[] Ports = Enumerable.Range(0, 9).Select(_ => AppFixture.FreePort()).ToArray();
    static Stand() => DeviceStubs.Start(Ports.Append(8086).ToArray());
    public static string Ip(int index) => "127.0.0.1:" + Ports[index];
    public static KlipperPrinter Printer(int index) => DeviceStubs.Printers.GetOrAdd(Ports[index], _ => new KlipperPrinter());
    public static TasmotaPlug Plug(int index) => DeviceStubs.Plugs.GetOrAdd(Ports[index], _ => new TasmotaPlug());
}

/// <summary>Jobs 3 (workers), 19, 21-24 against the stand-ins.</summary>
[Collection("App")]
public class DeviceTests
{
    private readonly AppFixture _app;
    public DeviceTests(AppFixture app) => _app = app;

    private static double Weight(int spoolId) => AppFixture.Db().FilamentSpools.Single(x => x.FilamentSpoolId == spoolId).Weight.Value;

    [Fact]
    public async Task Klipper_PolledFreedUploadsAndStartsTheJobAndBooksFilament()
    {
        using var mqtt = await TestMqtt.Connect("printer/+/status");
        var group = await AppFixture.Add(new PrinterGroup { Name = "klipper" });
        var spool = await AppFixture.Add(new FilamentSpool { Nfc = "klipper", Weight = 1000, LengthTotal = 330 });
        var jobFile = await AppFixture.Add(new JobFile { PrinterGroupId = group.PrinterGroupId });
        var job = await AppFixture.Add(new PrintJob { CountTotal = 1, JobFilePrintJobs = { new JobFilePrintJob { JobFileId = jobFile.JobFileId } } });
        var gcodeName = $"{group.PrinterGroupId}_{jobFile.JobFileId}.gcode";
        File.WriteAllText(Path.Combine(AppFixture.BaseDir, "data", "files", gcodeName), string.Join("\n", Enumerable.Repeat("G1 X1 E1", 8)));

        var printer = await _app.Post("/api/printers", new { printername = "K", ip = Stand.Ip(0), printerType = PrinterType.Klipper, printerGroupId = group.PrinterGroupId });
        int id = (int)printer["printerId"];
        mqtt.WaitFor($"printer/{id}/status", j => (int)j["status"] == (int)PrinterState.Idle);
        await _app.Post("/api/filamentspool/booking", new { filamentSpool = new { spool.FilamentSpoolId }, filamentScale = new { }, filamentStorePosition = new { }, printer = new { printerId = id } });
        await _app.Post("/api/printer/setprintjob", new { printerId = id, job.PrintJobId });

        await _app.Post("/api/printer/free", await _app.Get("/api/printers/" + id));
        AppFixture.WaitFor(() => Stand.Printer(0).Files.ContainsKey(gcodeName));
        var printing = mqtt.WaitFor($"printer/{id}/status", j => (int)j["status"] == (int)PrinterState.Printing);
        Assert.Equal(gcodeName, (string)printing["file"]);
        AppFixture.WaitFor(() => Weight(spool.FilamentSpoolId) < 1000);
        mqtt.WaitFor($"printer/{id}/status", j => (int)j["status"] == (int)PrinterState.Printed && (decimal)j["percent"] == 100, 30);
    }

    [Fact]
    public async Task KlipperWorker_CreatedResetAndStoppedWithThePrinter()
    {
        var printer = await _app.Post("/api/printers", new { printername = "W", ip = Stand.Ip(1), printerType = PrinterType.Klipper });
        AppFixture.WaitFor(() => Stand.Printer(1).Queries > 0);
        printer["ip"] = Stand.Ip(2);
        await _app.Send(HttpMethod.Put, "/api/printers/" + printer["printerId"], printer);
        AppFixture.WaitFor(() => Stand.Printer(2).Queries > 0);
        await _app.Send(HttpMethod.Delete, "/api/printers/" + printer["printerId"]);
        await Task.Delay(2500);
        int queries = Stand.Printer(2).Queries;
        await Task.Delay(2500);
        Assert.Equal(queries, Stand.Printer(2).Queries);
    }

    [Fact]
    public async Task KlipperCancel_CancelsThePrintOnThePrinter()
    {
        Stand.Printer(3).Print("cancel.gcode", new byte[100]);
        Stand.Printer(3).Duration = 600;
        await _app.Post("/api/klipper", new { ip = Stand.Ip(3) });
        Assert.Equal("cancelled", Stand.Printer(3).State);
        Assert.Equal(System.Net.HttpStatusCode.InternalServerError, (await _app.Send(HttpMethod.Post, "/api/klipper", new { ip = "127.0.0.1:" + AppFixture.FreePort() })).Status);
    }

    [Fact]
    public async Task Klipper_StatesOfflineAndSpoolWithoutLengthNotBooked()
    {
        using var mqtt = await TestMqtt.Connect("printer/+/status");
        var spool = await AppFixture.Add(new FilamentSpool { Nfc = "nolength", Weight = 500 });
        var unreachable = await _app.Post("/api/printers", new { printername = "gone", ip = "127.0.0.1:" + AppFixture.FreePort(), printerType = PrinterType.Klipper });
        mqtt.WaitFor($"printer/{unreachable["printerId"]}/status", j => (int)j["status"] == (int)PrinterState.Offline);

        var printer = await _app.Post("/api/printers", new { printername = "states", ip = Stand.Ip(4), printerType = PrinterType.Klipper, filamentSpoolId = spool.FilamentSpoolId });
        string topic = $"printer/{printer["printerId"]}/status";
        Stand.Printer(4).State = "error";
        mqtt.WaitFor(topic, j => (int)j["status"] == (int)PrinterState.Offline);
        Stand.Printer(4).Print("states.gcode", System.Text.Encoding.UTF8.GetBytes("G1\nG1\nG1\nG1\nG1\n"));
        mqtt.WaitFor(topic, j => (int)j["status"] == (int)PrinterState.Printing);
        mqtt.WaitFor(topic, j => (int)j["status"] == (int)PrinterState.Printed && (decimal)j["percent"] == 100);
        Stand.Printer(4).State = "standby";
        mqtt.WaitFor(topic, j => (int)j["status"] == (int)PrinterState.Error);
        Assert.Equal(500, Weight(spool.FilamentSpoolId));
    }

    [Fact]
    public async Task PowerAutoOff_PlugSwitchedOffOnceTheNozzleHasCooled()
    {
        var power = await AppFixture.Add(new Power { Name = "auto", IP = Stand.Ip(5) });
        Assert.True(Stand.Plug(5).On);
        var printer = await _app.Post("/api/printers", new { printername = "auto", ip = Stand.Ip(6), printerType = PrinterType.Klipper, powerId = power.PowerId, powerAutoOff = 1, powerAutoOffTemp = 100 });
        AppFixture.WaitFor(() => Stand.Printer(6).Queries > 1);
        Stand.Printer(6).Print("auto.gcode", System.Text.Encoding.UTF8.GetBytes("G1\nG1\n"));
        AppFixture.WaitFor(() => !Stand.Plug(5).On, 30);
        Assert.InRange(DateTime.Now - Stand.Printer(6).Ended, TimeSpan.FromSeconds(5.5), TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task PowerAutoOff_RetriedAfterAFailedSwitch()
    {
        using var mqtt = await TestMqtt.Connect();
        var power = await AppFixture.Add(new Power { Name = "retry", IP = "127.0.0.1:" + AppFixture.FreePort() });
        var printer = await AppFixture.Add(new Printer { Printername = "retry", PowerId = power.PowerId, PowerAutoOff = 1, PowerAutoOffTemp = 100 });
        int id = printer.PrinterId;
        foreach (var (state, nozzle) in new[] { (PrinterState.Idle, 200), (PrinterState.Printing, 200), (PrinterState.Printed, 200), (PrinterState.Printed, 50), (PrinterState.Printed, 50) })
        {
            await mqtt.Publish($"printer/{id}/status", new { printerId = id, status = state, nozzle });
            await Task.Delay(300);
        }
        using (var db = AppFixture.Db())
        {
            db.Powers.Single(x => x.PowerId == power.PowerId).IP = Stand.Ip(8);
            await db.SaveChangesAsync();
        }
        Assert.True(Stand.Plug(8).On);
        await mqtt.Publish($"printer/{id}/status", new { printerId = id, status = PrinterState.Printed, nozzle = 50 });
        AppFixture.WaitFor(() => !Stand.Plug(8).On);
    }

    [Fact]
    public async Task Bambu_OneBridgePerPrinterRestartedOnExitAndOnChange()
    {
        var log = Path.Combine(AppFixture.BaseDir, "wbstart.log");
        string[] Bridges(string serial) => File.Exists(log) ? File.ReadAllLines(log).Where(l => l.EndsWith(serial + " code")).ToArray() : Array.Empty<string>();
        string serial = "SN-" + Guid.NewGuid().ToString("N"), changed = serial + "-2";
        var printer = await _app.Post("/api/printers", new { printername = "B", ip = "127.0.0.1", printerType = PrinterType.Bambu, bambuSN = serial, bambuAccCode = "code" });
        AppFixture.WaitFor(() => Bridges(serial).Length == 1);
        var first = Bridges(serial)[0].Split(' ');
        Assert.Equal(new[] { "localhost", "127.0.0.1", (string)printer["printerId"], serial, "code" }, first.Skip(1));

        Process.GetProcessById(int.Parse(first[0])).Kill();
        AppFixture.WaitFor(() => Bridges(serial).Length == 2, 30);

        var restarted = int.Parse(Bridges(serial)[1].Split(' ')[0]);
        // a python3 process that is no bridge script is left running
        var python = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "python3");
        Directory.CreateDirectory(Path.GetDirectoryName(python));
        File.CreateSymbolicLink(python, "/bin/sleep");
        using var other = Process.Start(python, "60");
        printer["bambuSN"] = changed;
        await _app.Send(HttpMethod.Put, "/api/printers/" + printer["printerId"], printer);
        AppFixture.WaitFor(() => Bridges(changed).Length == 1);
        AppFixture.WaitFor(() => { try { return Process.GetProcessById(restarted).HasExited; } catch (ArgumentException) { return true; } });
        Assert.False(other.HasExited);
        other.Kill();
    }

    [Fact]
    public async Task Influx_OffSendsNothingAndLogsNoError()
    {
        using var mqtt = await TestMqtt.Connect();
        await mqtt.Publish("printer/987654/status", new { printerId = 987654, status = PrinterState.Idle });
        await _app.Post("/api/humidity", new { identifier = "influx-off", humidity = 40.0 });
        await Task.Delay(1000);
        Assert.DoesNotContain(DeviceStubs.InfluxLines, l => l.Contains("987654") || l.Contains("influx-off"));
        var logs = Directory.GetFiles(Path.Combine(AppFixture.BaseDir, "data", "logs"));
        Assert.DoesNotContain(logs.SelectMany(f => { using var r = new StreamReader(new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)); return r.ReadToEnd().Split('\n'); }), l => l.Contains("InfluxDb"));
    }
}

/// <summary>A copy of the program started with plugs and the Influx setting in its database from the start.</summary>
public sealed class PreparedCopy : IDisposable
{
    public Process Process { get; }
    public HttpClient Http { get; }
    public int PowerId { get; }
    public int PrinterId { get; }
    private readonly string _dir;

    public PreparedCopy()
    {
        _dir = AppFixture.NewCopy();
        Directory.CreateDirectory(Path.Combine(_dir, "data"));
        using (var db = AppFixture.Db())
        {
            // the printer is known to this suite's program too, which gets the same printer topics
            var printer = new Printer { Printername = "powered" };
            db.Add(printer);
            db.SaveChanges();
            PrinterId = printer.PrinterId;
        }
        using (var db = AppFixture.Db())
        {
            db.Database.SetConnectionString($"Data Source={_dir}/data/data.db");
            db.Database.Migrate();
            var power = new Power { Name = "plug", IP = Stand.Ip(7) };
            db.Add(new Printer { PrinterId = PrinterId, Printername = "powered", Power = power });
            db.AddRange(power, new Setting { Type = EnumSettings.Influx, Value = "1" }, new Setting { Type = EnumSettings.InfluxToken, Value = "token" });
            db.SaveChanges();
            PowerId = power.PowerId;
        }
        SqliteConnection.ClearAllPools();
        (Process, Http) = AppFixture.StartCopy(_dir);
    }

    public void Dispose()
    {
        Process.Kill();
        Process.WaitForExit();
        Directory.Delete(_dir, true);
    }
}

[Collection("App")]
public class PreparedCopyTests : IClassFixture<PreparedCopy>
{
    private readonly PreparedCopy _copy;
    public PreparedCopyTests(PreparedCopy copy) => _copy = copy;

    [Fact]
    public async Task Tasmota_PlugPolledAndPublished()
    {
        using var mqtt = await TestMqtt.Connect($"power/{_copy.PowerId}/status");
        var first = mqtt.WaitFor($"power/{_copy.PowerId}/status", null, 10);
        var later = mqtt.WaitFor($"power/{_copy.PowerId}/status", j => (double)j["StatusSNS"]["ENERGY"]["Total"] > (double)first["StatusSNS"]["ENERGY"]["Total"], 15);
        Assert.Equal(TasmotaPlug.Watts, (double)later["StatusSNS"]["ENERGY"]["Power"]);
    }

    [Fact]
    public async Task PrintJobLog_PowerFiguresAndCostFromThePlug()
    {
        int id = _copy.PrinterId;
        using var mqtt = await TestMqtt.Connect($"printJobLog/{id}");
        await mqtt.Publish($"printer/{id}/status", new { printerId = id, status = PrinterState.Idle });
        await Task.Delay(6000);
        await mqtt.Publish($"printer/{id}/status", new { printerId = id, status = PrinterState.Printing });
        var opened = mqtt.WaitFor($"printJobLog/{id}", j => j["powerStart"].Type != JTokenType.Null);
        await Task.Delay(6000);
        await mqtt.Publish($"printer/{id}/status", new { printerId = id, status = PrinterState.Printed });
        var closed = mqtt.WaitFor($"printJobLog/{id}", j => (int)j["isFinished"] == 1 && j["costPower"].Type != JTokenType.Null);
        Assert.True((decimal)closed["powerEnd"] > (decimal)opened["powerStart"]);
        Assert.Equal(((double)closed["powerEnd"] - (double)closed["powerStart"]) * 0.35, (double)closed["costPower"], 9);
    }

    [Fact]
    public async Task Influx_OnWritesPrinterStatusAndHumidity()
    {
        using var mqtt = await TestMqtt.Connect();
        await mqtt.Publish("printer/987655/status", new { printerId = 987655, status = PrinterState.Idle, nozzle = 21.5 });
        Assert.Equal(System.Net.HttpStatusCode.OK, (await _copy.Http.PostAsync("/api/humidity", new StringContent("{\"identifier\":\"box-influx\",\"humidity\":55}", System.Text.Encoding.UTF8, "application/json"))).StatusCode);
        AppFixture.WaitFor(() => DeviceStubs.InfluxLines.Any(l => l.StartsWith("3d_printer,printerId=987655,type=status") && l.Contains("nozzle=21.5")));
        AppFixture.WaitFor(() => DeviceStubs.InfluxLines.Any(l => l.StartsWith("filamentbox,identifier=box-influx") && l.Contains("humidity=55")));
    }
}
