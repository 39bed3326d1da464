/*
 * Drives the program's MQTT side with a real test client, checking the effects both in the
 * database and in the messages the program publishes. Scale measurements, printer status changes
 * and scale events each feed state: print logs, spool links to scales, and the current job of a
 * printer. Many steps publish and then wait or sleep, because the program handles messages
 * asynchronously. Earlier messages must be processed before later ones, or transitions such as
 * Idle to Printing would not be seen. One test calls the consumption math directly with synthetic
 * samples.
 */
using LocalBackend.Data;
using Microsoft.EntityFrameworkCore;
using Model;
using Model.Helper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace API.Tests;

/// <summary>Jobs 25-30: the program's MQTT client and broker, driven by a real MQTT client.</summary>
[Collection("App")]
public class MqttTests
{
    private readonly AppFixture _app;
    public MqttTests(AppFixture app) => _app = app;

    /// <summary>
    /// Builds the status payload. The nozzle value defaults to 200.
    /// </summary>
    private static object Status(int printerId, PrinterState state, int nozzle = 200) => new { printerId, status = state, nozzle };

    [Fact]
    public async Task PrinterStatus_PrintStartOpensAndPrintEndClosesTheLog()
    {
        using var mqtt = await TestMqtt.Connect("printJobLog/#");
        // The scale points at the spool and the printer points at the scale. This chain is how a
        // printer's log can name a spool and read weights.
        var spool = await AppFixture.Add(new FilamentSpool { Nfc = "log", WeightNew = 1000, FilamentType = new FilamentType { Cost = 20m } });
        var scale = await AppFixture.Add(new FilamentScale { Description = "logscale", FilamentSpoolId = spool.FilamentSpoolId });
        var printer = await AppFixture.Add(new Printer { Printername = "logger", Nozzle = 0.4m, FilamentScaleId = scale.FilamentScaleId });
        int id = printer.PrinterId;
        // The measurement is published first, so the log opened at print start reads 900 as its
        // starting filament.
        await mqtt.Publish("scale/logscale/measure", new { value = 900 });
        await mqtt.Publish($"printer/{id}/status", Status(id, PrinterState.Idle));
        // The pause lets the Idle state be handled first. Then the Printing status arrives as a
        // change from Idle.
        await Task.Delay(300);
        await mqtt.Publish($"printer/{id}/status", Status(id, PrinterState.Printing));
        var opened = mqtt.WaitFor($"printJobLog/{id}");
        Assert.Equal(900, (double)opened["filamentStart"]);
        Assert.Equal(spool.FilamentSpoolId, (int)opened["filamentSpoolId"]);
        // the program's own settings message on printer/{id}/datain is no printer status
        await mqtt.Publish("server/datain/", new { printerId = id });
        await Task.Delay(500);
        // The settings request must not close or change the open log.
        Assert.Equal(0, AppFixture.Db().PrintJobLogs.Single(x => x.PrinterId == id).IsFinished);
        // a print start of a printer that is not in the database opens no log
        await mqtt.Publish("printer/987650/status", Status(987650, PrinterState.Idle));
        await mqtt.Publish("printer/987650/status", Status(987650, PrinterState.Printing));

        await Task.Delay(3500);
        await mqtt.Publish("scale/logscale/measure", new { value = 850 });
        await Task.Delay(300);
        await mqtt.Publish($"printer/{id}/status", Status(id, PrinterState.Printed));
        var closed = mqtt.WaitFor($"printJobLog/{id}", j => (int)j["isFinished"] == 1);
        // The expected cost of 1 matches 50 of the spool's 1000 at a type cost of 20.
        Assert.Equal(850, (double)closed["filamentEnd"]);
        Assert.Equal(1m, (decimal)closed["costFilament"]);
        Assert.NotNull(AppFixture.Db().PrintJobLogs.Single(x => x.PrinterId == id).TimeEnd);

        // a new start within three minutes reuses the last log
        await mqtt.Publish($"printer/{id}/status", Status(id, PrinterState.Printing));
        // Single requires that the existing log was reopened and no second log was created.
        AppFixture.WaitFor(() => AppFixture.Db().PrintJobLogs.Single(x => x.PrinterId == id).IsFinished == 0);
        Assert.Null(AppFixture.Db().PrintJobLogs.Single(x => x.PrinterId == id).TimeEnd);
        Assert.False(AppFixture.Db().PrintJobLogs.Any(x => x.PrinterId == 987650));
    }

    [Fact]
    public async Task ScaleEvents_SpoolNewBooksKnownOrNewSpoolAndSpoolExchBooksItOff()
    {
        using var mqtt = await TestMqtt.Connect("scale/+/datain/spool");
        var type = new FilamentType { Manufacturer = "Known", Color = "green" };
        var spool = await AppFixture.Add(new FilamentSpool { Nfc = "known-nfc", Identifier = "42", Weight = 700, WeightOffset = 3, FilamentType = type });
        var scale = await AppFixture.Add(new FilamentScale { Description = "eventscale" });
        // Puts a weight on the scale before the spool is placed on it.
        await mqtt.Publish("scale/eventscale/measure", new { value = 700 });
        await Task.Delay(300);

        await mqtt.Publish("server/scale/event", new { scaleEvent = "spoolNew", scaleId = "eventscale", nfc = "known-nfc" });
        // A known NFC tag links the existing spool to the scale. The spool's data is then
        // published on the scale's datain topic.
        AppFixture.WaitFor(() => AppFixture.Db().FilamentScales.Single(x => x.FilamentScaleId == scale.FilamentScaleId).FilamentSpoolId == spool.FilamentSpoolId);
        var sent = mqtt.WaitFor("scale/eventscale/datain/spool", j => (int)j["identifier"] == 42);
        Assert.Equal("Known", (string)sent["manufacturer"]);

        await Task.Delay(3500);
        await mqtt.Publish("scale/eventscale/measure", new { value = 650 });
        await Task.Delay(300);
        await mqtt.Publish("server/scale/event", new { scaleEvent = "spoolExch", scaleId = "eventscale" });
        AppFixture.WaitFor(() => AppFixture.Db().FilamentScales.Single(x => x.FilamentScaleId == scale.FilamentScaleId).FilamentSpoolId == null);
        // After the exchange, the stored Weight is expected to remain 700 even though the scale
        // last measured 650.
        Assert.Equal(700, AppFixture.Db().FilamentSpools.Single(x => x.FilamentSpoolId == spool.FilamentSpoolId).Weight);
        // An identifier of -1 tells the scale that no spool is on it any more.
        mqtt.WaitFor("scale/eventscale/datain/spool", j => (int)j["identifier"] == -1);

        await mqtt.Publish("server/scale/event", new { scaleEvent = "spoolNew", scaleId = "eventscale", nfc = "unknown-nfc" });
        // An unknown tag creates a new spool with that tag and links it to the scale.
        AppFixture.WaitFor(() => AppFixture.Db().FilamentScales.Include(x => x.FilamentSpool).Single(x => x.FilamentScaleId == scale.FilamentScaleId).FilamentSpool.Nfc == "unknown-nfc");

        await mqtt.Publish("server/scale/event", new { scaleEvent = "spoolNew", scaleId = "no-such-scale", nfc = "other-nfc" });
        await Task.Delay(500);
        // An event for a scale that does not exist must not create a spool.
        Assert.False(AppFixture.Db().FilamentSpools.Any(x => x.Nfc == "other-nfc"));
    }

    [Fact]
    public async Task ScaleMeasure_BufferedAndConsumptionPublished()
    {
        // after a reconnect of the program's client each message is still handled once
        await LocalBackend.Connection.MQTT.MqttClient.DisconnectAsync(new MQTTnet.MqttClientDisconnectOptions());
        // Waits until the program's client has reconnected before publishing anything.
        AppFixture.WaitFor(() => LocalBackend.Connection.MQTT.MqttClient.IsConnected);
        using var mqtt = await TestMqtt.Connect("scale/measurescale/consume");
        await mqtt.Publish("scale/measurescale/measure", new { value = 500 });
        await mqtt.Publish("scale/measurescale/measure", new { value = 499 });
        var consume = mqtt.WaitFor("scale/measurescale/consume");
        // Two readings of 500 and 499 are expected to give a consumption of 0 and no remaining
        // time.
        Assert.Equal(0, (double)consume["Consumption"]);
        Assert.Equal(JTokenType.Null, consume["RemainingTime"].Type);
        await Task.Delay(500);
        // Both readings must appear in the scale's history, each exactly once.
        Assert.Equal(2, (await _app.Get("/api/filamentscales/history/measurescale")).Count());
    }

    [Fact]
    public void Consumption_SmoothedOverWindowsAndMinutesUntilEmpty()
    {
        var start = DateTime.Now;
        // The series has one sample per minute and falls by 2 each minute, from 1000 down to 602.
        var samples = Enumerable.Range(0, 200).Select(i => new ScaleDataPuffer { TimeStamp = start.AddMinutes(i), Value = 1000 - 2 * i }).ToList();
        Assert.Equal(1.01, DataCenter.CalculateSmoothedConsumptionPerMinute(samples, 100));
        Assert.Equal(596, DataCenter.CalculateSmoothedMinutesUntilZero(samples, 100));
        // With 199 samples, one short of twice the window of 100, the expected consumption is 0
        // and the time until empty is null.
        Assert.Equal(0, DataCenter.CalculateSmoothedConsumptionPerMinute(samples.Take(199).ToList(), 100));
        Assert.Null(DataCenter.CalculateSmoothedMinutesUntilZero(samples.Take(199).ToList(), 100));
    }

    [Fact]
    public async Task SettingsRequest_PublishesThePrinterRecord()
    {
        using var mqtt = await TestMqtt.Connect("printer/+/datain/settings");
        var printer = await AppFixture.Add(new Printer { Printername = "settings", Ip = "127.0.0.1:9" });
        // A request on server/datain/ must be answered with the printer record, whose fields are
        // in PascalCase.
        await mqtt.Publish("server/datain/", new { printerId = printer.PrinterId });
        Assert.Equal("settings", (string)mqtt.WaitFor($"printer/{printer.PrinterId}/datain/settings")["Printername"]);
    }

    [Fact]
    public async Task Broker_SubscriptionToScaleDatainGetsTheSpool()
    {
        var spool = await AppFixture.Add(new FilamentSpool { Nfc = "sub", Identifier = "77", WeightNew = 750 });
        await AppFixture.Add(new FilamentScale { Description = "subscale", FilamentSpoolId = spool.FilamentSpoolId });
        // Nothing is published here. Subscribing to the scale's datain topic is itself enough to
        // make the program send the linked spool.
        using var mqtt = await TestMqtt.Connect("scale/subscale/datain/#");
        var sent = mqtt.WaitFor("scale/subscale/datain/spool");
        Assert.Equal(77, (int)sent["Identifier"]);
        Assert.Equal(750, (double)sent["NewWeight"]);
    }

    [Fact]
    public async Task PrintQueue_StartsSendsGcodeFinishesAndMovesOn()
    {
        using var mqtt = await TestMqtt.Connect("printer/+/datain/print");
        var group = await AppFixture.Add(new PrinterGroup { Name = "queue" });
        var printer = await AppFixture.Add(new Printer { Printername = "queued", PrinterGroupId = group.PrinterGroupId });
        var jobFile = await AppFixture.Add(new JobFile { PrinterGroupId = group.PrinterGroupId });
        var gcodeName = $"{group.PrinterGroupId}_{jobFile.JobFileId}.gcode";
        File.WriteAllText(Path.Combine(AppFixture.BaseDir, "data", "files", gcodeName), "G28 ; queue");
        // Both jobs use the same file and printer, so only their Prio values differ.
        PrintJob Job(int prio) => new PrintJob { Prio = prio, CountTotal = 1, JobFilePrintJobs = { new JobFilePrintJob { JobFileId = jobFile.JobFileId } }, PrinterPrintJobs = { new PrinterPrintJob { PrinterId = printer.PrinterId } } };
        // The Prio 2 job is added first, yet the next check expects the Prio 1 job to be taken
        // first.
        var second = await AppFixture.Add(Job(2));
        var first = await AppFixture.Add(Job(1));
        int id = printer.PrinterId;
        Printer Stored() => AppFixture.Db().Printers.Single(x => x.PrinterId == id);

        await mqtt.Publish("server/printer/event", new { printerId = id, printerState = PrinterState.Printing });
        // The first Printing event only assigns the current job.
        AppFixture.WaitFor(() => Stored().CurrentPrintJobId == first.PrintJobId);

        // The second Printing event sends the file name and the gcode, and counts the job as
        // started.
        await mqtt.Publish("server/printer/event", new { printerId = id, printerState = PrinterState.Printing });
        var print = mqtt.WaitFor($"printer/{id}/datain/print");
        Assert.Equal(gcodeName, (string)print["Print"]);
        Assert.Equal("G28 ; queue", (string)print["Gcode"]);
        AppFixture.WaitFor(() => AppFixture.Db().PrintJobs.Single(x => x.PrintJobId == first.PrintJobId).CountStarted == 1);

        // Printed finishes the current job, keeps the printer state, and moves on to the next
        // queued job.
        await mqtt.Publish("server/printer/event", new { printerId = id, printerState = PrinterState.Printed });
        AppFixture.WaitFor(() => Stored().CurrentPrintJobId == second.PrintJobId);
        Assert.Equal(IsFinished.Finished, AppFixture.Db().PrintJobs.Single(x => x.PrintJobId == first.PrintJobId).IsFinished);
        Assert.Equal(PrinterState.Printed, Stored().PrinterState);

        await mqtt.Publish("server/printer/event", new { printerId = id, printerState = PrinterState.Printed });
        // With the queue empty, the printer has no current job.
        AppFixture.WaitFor(() => Stored().CurrentPrintJobId == null);
    }
}
