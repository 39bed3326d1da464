// Stand-in for the devices and servers that 3DMES talks to and that cannot be had here: a Klipper
// printer's Moonraker HTTP API, a Tasmota power plug, and InfluxDB 2.x (ready and write). Only what
// 3DMES calls is there. Each port it listens on is one device with its own state that answers all
// three APIs; 3DMES looks for InfluxDB at localhost:8086.
// Start: dotnet run --project stubs/Devices -- 7125 8081 8086
using System.Collections.Concurrent;

namespace Devices;

/// <summary>A Klipper printer: an uploaded file with print=true is printed, one second per line.</summary>
public class KlipperPrinter
{
    public string State = "standby";
    public string Filename = "";
    public DateTime Started, Ended;
    public double Duration;
    public int Queries;
    public ConcurrentDictionary<string, byte[]> Files = new();

    public object Query()
    {
        Queries++;
        var now = DateTime.Now;
        if (State == "printing" && (now - Started).TotalSeconds >= Duration)
        {
            State = "complete";
            Ended = Started.AddSeconds(Duration);
        }
        bool printing = State == "printing";
        double printed = Filename == "" ? 0 : Math.Min(((printing ? now : Ended) - Started).TotalSeconds, Duration);
        double cooled = Ended == default ? 1000 : (now - Ended).TotalSeconds;
        return new
        {
            result = new
            {
                eventtime = Environment.TickCount64 / 1000.0,
                status = new
                {
                    extruder = new { target = printing ? 210 : 0, temperature = printing ? 210 : Math.Max(25, 210 - 20 * cooled) },
                    heater_bed = new { target = printing ? 60 : 0, temperature = printing ? 60 : Math.Max(25, 60 - 5 * cooled) },
                    print_stats = new { filename = Filename, print_duration = printed, filament_used = 100 * printed, state = State },
                    display_status = new { progress = Duration == 0 ? 0 : printed / Duration },
                },
            },
        };
    }

    public void Print(string name, byte[] data)
    {
        Files[name] = data;
        Filename = name;
        Started = DateTime.Now;
        Ended = default;
        Duration = Math.Max(1, System.Text.Encoding.UTF8.GetString(data).Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
        State = "printing";
    }

    public void Cancel()
    {
        if (State != "printing") return;
        State = "cancelled";
        Ended = DateTime.Now;
    }
}

/// <summary>A Tasmota plug: its energy total grows while it is on.</summary>
public class TasmotaPlug
{
    public const double Watts = 150;
    public bool On = true;
    public double Total;
    private DateTime _last = DateTime.Now;

    public object Command(string command)
    {
        var now = DateTime.Now;
        if (On) Total += Watts * (now - _last).TotalHours / 1000;
        _last = now;
        if (command == "Power On") On = true;
        if (command == "Power Off") On = false;
        if (command == "Status 8")
            return new { StatusSNS = new { Time = now, ENERGY = new { Total, Today = Total, Power = On ? Watts : 0, Voltage = 230 } } };
        return new { POWER = On ? "ON" : "OFF" };
    }
}

public static class Program
{
    public static ConcurrentDictionary<int, KlipperPrinter> Printers { get; } = new();
    public static ConcurrentDictionary<int, TasmotaPlug> Plugs { get; } = new();
    public static ConcurrentQueue<string> InfluxLines { get; } = new();

    public static void Main(string[] args) => Start(args.Select(int.Parse).ToArray()).WaitForShutdown();

    public static WebApplication Start(params int[] ports)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.ConfigureKestrel(k => { foreach (var port in ports) k.ListenLocalhost(port); });
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var app = builder.Build();
        KlipperPrinter printer(HttpContext c) => Printers.GetOrAdd(c.Connection.LocalPort, _ => new KlipperPrinter());

        // Any query string naming objects is ignored and every object is returned, unlike
        // Moonraker, which returns only the objects requested.
        app.MapGet("/printer/objects/query", (HttpContext c) => printer(c).Query());
        app.MapPost("/server/files/upload", async (HttpContext c) =>
        {
            var form = await c.Request.ReadFormAsync();
            var file = form.Files["file"];
            using var data = new MemoryStream();
            await file.CopyToAsync(data);
            if (form["print"] == "true") printer(c).Print(file.FileName, data.ToArray());
            else printer(c).Files[file.FileName] = data.ToArray();
            return Results.Created("/server/files/" + file.FileName, new { result = new { item = new { path = file.FileName } } });
        }).DisableAntiforgery();
        app.MapPost("/printer/print/cancel", (HttpContext c) => { printer(c).Cancel(); return new { result = "ok" }; });
        app.MapDelete("/server/files/{name}", (HttpContext c, string name) => printer(c).Files.TryRemove(name, out _) ? Results.Ok() : Results.NotFound());

        app.MapGet("/cm", (HttpContext c, string cmnd) => Plugs.GetOrAdd(c.Connection.LocalPort, _ => new TasmotaPlug()).Command(cmnd));

        // up is fixed at 1s here, unlike InfluxDB, which reports its real uptime.
        app.MapGet("/ready", () => new { status = "ready", started = DateTime.UtcNow, up = "1s" });
        // Org, bucket and token are ignored in this stub, whereas InfluxDB 2.x requires a bucket
        // and a valid token for writes.
        app.MapPost("/api/v2/write", async (HttpContext c) =>
        {
            var body = await new StreamReader(c.Request.Body).ReadToEndAsync();
            foreach (var line in body.Split('\n', StringSplitOptions.RemoveEmptyEntries)) InfluxLines.Enqueue(line);
            return Results.NoContent();
        });

        app.Start();
        return app;
    }
}
