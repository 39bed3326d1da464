/*
 * Polls Tasmota power plugs over HTTP and shares their energy readings. TasmotaScheduler starts a
 * TasmotaWorker for each Power record, and later creates, resets or stops workers by PowerId. Each
 * worker loops on a background task: it requests Status 8 every five seconds, forwards the raw
 * reply through MQTT and stores the parsed reading in DataCenter.Power. ENERGY, StatusSNS and
 * StateModelTasmota mirror the JSON shape of that reply.
 */
using Entity;
using Microsoft.EntityFrameworkCore;
using Model;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using LocalBackend.Data;
using LocalBackend.Connection;
using System.Threading;
using System.Threading.Tasks;

namespace LocalBackend;
public class ENERGY
{
    public DateTime TotalStartTime { get; set; }
    public double Total { get; set; }
    public double Yesterday { get; set; }
    public double Today { get; set; }
    public int Power { get; set; }
    public int ApparentPower { get; set; }
    public int ReactivePower { get; set; }
    public double Factor { get; set; }
    public int Voltage { get; set; }
    public double Current { get; set; }
}

public class StateModelTasmota
{
    public StatusSNS StatusSNS { get; set; }
}

public class StatusSNS
{
    public DateTime Time { get; set; }
    public ENERGY ENERGY { get; set; }
}

public class TasmotaScheduler
{
    private readonly MQTT _mqtt;
    public ICollection<TasmotaWorker> TasmotaWorkers { get; set; } = new List<TasmotaWorker>();

    public TasmotaScheduler(MQTT mqtt)
    {
        _mqtt = mqtt;
        Load();
    }

    /// <summary>
    /// Load is async void, so the constructor returns before the workers are added.
    /// </summary>
    private async void Load()
    {
        using (DataContext context = new DataContext())
        {
            List<Power> list = await context.Powers.AsNoTracking().ToListAsync();
            foreach (var item in list)
            {
                TasmotaWorker worker = new TasmotaWorker(_mqtt);
                worker.Start(item);
                TasmotaWorkers.Add(worker);
            }
        }
    }

    public void ResetOrCreatePower(Power power)
    {
        if (power == null)
        {
            return;
        }
        TasmotaWorker worker = TasmotaWorkers.Where(x => x.Power.PowerId == power.PowerId).FirstOrDefault();
        if (worker == null)
        {
            worker = new TasmotaWorker(_mqtt);
            worker.Start(power);
            TasmotaWorkers.Add(worker);
        }
        else
        {
            // The running loop sees the flag after its next sleep and restarts with the record
            // reloaded from the database.
            worker.Reset = true;
        }
    }
    public void StopPower(Power power)
    {
        if (power == null)
        {
            return;
        }
        TasmotaWorker worker = TasmotaWorkers.Where(x => x.Power.PowerId == power.PowerId).FirstOrDefault();
        if (worker == null)
        {
            return;
        }
        // The loop checks Stop only at the end of an iteration, so polling can go on for up to one
        // more cycle after removal.
        worker.Stop = true;
        TasmotaWorkers.Remove(worker);
    }
}

public class TasmotaWorker
{
    private MQTT _mqtt;
    public Power Power { get; set; }
    public bool Reset { get; set; }
    public bool Stop { get; set; }

    public TasmotaWorker(MQTT mqtt)
    {
        _mqtt = mqtt;
    }

    public void Start(Power power)
    {
        Power = power;
        Work();
    }

    private async void Work()
    {
        using DataContext context = new DataContext();
        // Replaces the passed-in record with the current database row, so a reset picks up edited
        // settings such as the IP.
        Power = context.Powers.Where(x => x.PowerId == Power.PowerId).FirstOrDefault();

        _ = Task.Run(async () =>
        {
            try
            {
                do
                {
                    await GetStateAsync();
                    Thread.Sleep(5000);

                    // Calling Work again starts a new loop on a fresh record, and break ends this
                    // one, so only one loop polls.
                    if (Reset)
                    {
                        Reset = false;
                        Work();
                        break;
                    }
                }
                while (!Stop);
            }
            catch (Exception)
            {
                // Any exception leaves the loop after a one-second pause, and this worker then
                // polls no more.
                Thread.Sleep(1000);
            }
        });
    }

    private async Task GetStateAsync()
    {
        try
        {
            if (Power != null)
            {
                var options = new RestClientOptions("http://" + Power.IP + "/");
                using var client = new RestClient(options);
                var request = new RestRequest("cm?cmnd=Status%208");
                RestResponse response = await client.GetAsync(request);

                // The raw reply is sent before parsing, so it is forwarded even when
                // deserialization fails. Errors here are swallowed, and the previous DataCenter
                // entry stays.
                _mqtt.SendTasmotaState(Power, response.Content);

                StateModelTasmota state = JsonConvert.DeserializeObject<StateModelTasmota>(response.Content);
                DataPower dataPower = new DataPower() { PowerId = Power.PowerId, State = state };
                DataCenter.Power[Power.PowerId] = dataPower;
            }
        }
        catch (Exception)
        {

        }
    }
}
