/*
 * Connects to an MQTT broker and reacts to scale, printer and settings traffic, then publishes
 * spool, print-job, status and log messages back. The constructor starts a loop that calls
 * ConnectClient whenever the shared static client is not connected. ConnectClient attaches one
 * message handler, which routes each message by topic: scale spool events book spools and update
 * weights, printer status messages raise start and finish events and trigger automatic power-off,
 * settings requests are answered, and scale measurements are buffered. The client and the
 * dictionaries at the end of the class are static, so every instance and caller uses the same
 * connection and buffers.
 */
using System.Diagnostics;
using Entity;
using LocalBackend.Data;
using Model;
using Model.Helper;
using Model.Helper.Mqtt;
using MQTTnet;
using MQTTnet.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using LocalBackend.Tasmota;
using LocalBackend.Event;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace LocalBackend.Connection
{
    public class MQTT
    {
        /// <summary>
        /// Camel-case settings used by SendState, SendFilamentUpdate and SendPrintJobLog. The other
        /// publishers serialize with Newtonsoft defaults, so their property names keep their
        /// declared casing.
        /// </summary>
        private readonly JsonSerializerSettings _serializerSettings; 
        private readonly IConfiguration _configuration;
        private readonly InfluxWriteService _influxWriteService;
        /// <summary>
        /// Set after the first ConnectClient call so that reconnects do not add a second message
        /// handler to the same client.
        /// </summary>
        private bool _handlerAttached;

        public PrintJobEventHandler PrintJobEventHandler { get; set; } = new PrintJobEventHandler();

        public static event EventHandler<MQTTPrinterEvent> OnPrintStart;
        
        public static event EventHandler<MQTTPrinterEvent> OnPrintFinised;

        public MQTT(IConfiguration configuration,InfluxWriteService influxWriteService)
        {
            _influxWriteService = influxWriteService;

            this._serializerSettings = new JsonSerializerSettings();
            this._serializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();

            _configuration = configuration;

            // Background reconnect loop that never exits. It checks the connection state every
            // three seconds, and a failed connect is only logged, so the next pass retries.
            Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        // MqttClient is created statically, so this normally reconnects only after
                        // the broker connection drops. The server address is read from
                        // configuration on each attempt.
                        if (!(MqttClient != null && MqttClient.IsConnected))
                            await ConnectClient(_configuration["MQTTServer"]);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("The MQTT client could not connect: " + e.Message);
                    }
                    Thread.Sleep(3000);
                }
            });
        }

        public async Task ConnectClient(string server)
        {
            var options = new MqttClientOptionsBuilder().WithTcpServer(server).Build();
            // The condition guards only the handler registration below. _handlerAttached is set
            // true unconditionally afterwards.
            if (!_handlerAttached)
            MqttClient.ApplicationMessageReceivedAsync += async e =>
            {
                try
                {
                    // A new spool has been placed on a scale (spoolNew) or a spool has been
                    // removed (spoolExch). The payload names the scale by its description and the
                    // spool by its NFC value.
                    if (e.ApplicationMessage.Topic == "server/scale/event")
                        try
                        {
                            var payloadString = e.ApplicationMessage.ConvertPayloadToString();
                            var scaleEvent = JsonConvert.DeserializeObject<MqttScaleEvent>(payloadString);

                            using DataContext context = new DataContext();

                            switch (scaleEvent.ScaleEvent)
                            {
                                case ScaleEvent.spoolNew:
                                    // The scale is matched by Description against ScaleId, and the
                                    // same description is the key used in ScalePuffer and in
                                    // outgoing scale topics.
                                    var filamentScale = context.FilamentScales.Where(x => x.Description == scaleEvent.ScaleId).FirstOrDefault();
                                    var filamentSpool = context.FilamentSpools.Include(x => x.FilamentType).Where(x => x.Nfc == scaleEvent.Nfc).FirstOrDefault();

                                    if (filamentScale != null)
                                    {
                                        // Makes sure a buffer exists for this scale before it is
                                        // cleared and seeded below. TryAdd leaves an existing
                                        // queue in place.
                                        MQTT.ScalePuffer.TryAdd(filamentScale.Description, new Queue<ScaleDataPuffer>());
                                        if (filamentSpool != null)
                                        {
                                            var filamentBooking = new FilamentBooking()
                                            {
                                                FilamentScale = filamentScale,
                                                FilamentSpool = filamentSpool,
                                                FilamentStorePosition = new FilamentStorePosition(),
                                                Printer = new Printer()
                                            };

                                            // Drops readings taken before this spool was placed
                                            // and seeds the buffer with the spool's stored weight.
                                            // A later spoolExch reads the oldest buffered entry,
                                            // so it gets this seed until three newer samples push
                                            // it out.
                                            MQTT.ScalePuffer[filamentScale.Description].Clear();
                                            MQTT.ScalePuffer[filamentScale.Description].Enqueue(new ScaleDataPuffer
                                            {
                                                TimeStamp = DateTime.Now,
                                                Value = int.Parse(filamentSpool.Weight.ToString())
                                            });

                                            // The booking pairs the found scale and spool. It uses
                                            // freshly created, empty store-position and printer
                                            // objects.
                                            Booking.SpoolBookingFunc.FilamentSpoolBooking(filamentBooking, null);

                                           

                                            // An empty JSON object on event/spool/update is
                                            // published after every spool booking in this handler.
                                            await Connection.MQTT.MqttClient.PublishStringAsync($"event/spool/update", "{}");
                                            
                                            try
                                            {
                                                // Tells the scale which spool it now carries. The
                                                // identifier must parse as an integer; if it does
                                                // not, only the "auto update fail" line is logged,
                                                // after the booking and update were already done.
                                                await this.SendSpoolToScale(filamentScale.Description,
                                                    int.Parse(filamentSpool.Identifier),
                                                    filamentSpool.WeightOffset ?? -1,
                                                    filamentSpool.FilamentType?.Color ?? "",
                                                    filamentSpool.FilamentType?.Manufacturer ?? "",
                                                    filamentSpool.FilamentType?.Description ?? "",
                                                    filamentScale.FilamentSpoolId ?? -1);
                                            }
                                            catch (Exception ex)
                                            {
                                                Console.WriteLine("auto update fail");
                                            }
                                        }
                                        else
                                        {
                                            Console.WriteLine("NFC not found. Create new Spool");
                                            // An unknown NFC tag gets a placeholder spool with
                                            // identifier "0", so the int.Parse below succeeds. It
                                            // has no filament type, so the scale receives empty
                                            // color, manufacturer and description strings.
                                            filamentSpool = new FilamentSpool()
                                            {
                                                Nfc = scaleEvent.Nfc,
                                                Identifier = "0",
                                                WeightNew = 1000,
                                                LengthTotal = 330,
                                                Weight = 0
                                            };
                                            context.FilamentSpools.Add(filamentSpool);
                                            // The new spool is saved before it is booked, so the
                                            // booking refers to a stored row.
                                            await context.SaveChangesAsync();
                                            
                                            var filamentBooking = new FilamentBooking()
                                            {
                                                FilamentScale = filamentScale,
                                                FilamentSpool = filamentSpool,
                                                FilamentStorePosition = new FilamentStorePosition(),
                                                Printer = new Printer()
                                            };

                                            MQTT.ScalePuffer[filamentScale.Description].Clear();
                                            MQTT.ScalePuffer[filamentScale.Description].Enqueue(new ScaleDataPuffer
                                            {
                                                TimeStamp = DateTime.Now,
                                                Value = int.Parse(filamentSpool.Weight.ToString())
                                            });

                                            Booking.SpoolBookingFunc.FilamentSpoolBooking(filamentBooking, null);

                                            try
                                            {
                                                await MQTT.MqttClient.PublishStringAsync($"event/spool/update",
                                                    "{}");
                                                
                                                await this.SendSpoolToScale(filamentScale.Description,
                                                    int.Parse(filamentSpool.Identifier),
                                                    filamentSpool.WeightOffset ?? -1,
                                                    filamentSpool.FilamentType?.Color ?? "",
                                                    filamentSpool.FilamentType?.Manufacturer ?? "",
                                                    filamentSpool.FilamentType?.Description ?? "",
                                                    filamentScale.FilamentSpoolId ?? -1);
                                            }
                                            catch (Exception ex)
                                            {
                                                Console.WriteLine("auto update fail");
                                            }
                                        }
                                    }

                                    break;
                                case ScaleEvent.spoolExch:
                                    // Spool removal. The scale is loaded with its current spool so
                                    // the spool's weight can be written back before the booking.
                                    var scaleEx = context.FilamentScales.Include(x => x.FilamentSpool)
                                        .Where(x => x.Description == scaleEvent.ScaleId).FirstOrDefault();

                                    if(scaleEx == null)
                                    {
                                        Console.WriteLine("Scale not found");
                                        // Returns from the whole handler. No other topic branch
                                        // can match server/scale/event, so nothing else is
                                        // skipped.
                                        return;
                                    }
                                    
                                    // Takes the oldest entry of the scale's buffer, not the
                                    // newest. Example: after readings at 0 s, 4 s and 8 s, this is
                                    // the 0 s value.
                                    var value = MQTT.ScalePuffer.GetValueOrDefault(scaleEx.Description)?.FirstOrDefault()?.Value;

                                    // Unlike spoolNew, the booking carries a new, empty
                                    // FilamentScale object together with the spool that was on the
                                    // scale.
                                    var flb = new FilamentBooking
                                    {
                                        FilamentScale = new FilamentScale(),
                                        FilamentSpool = scaleEx.FilamentSpool,
                                        FilamentStorePosition = new FilamentStorePosition(),
                                        Printer = new Printer(),
                                    };
                                    
                                    // The stored weight is changed only when a buffered value
                                    // exists and the scale had a spool. Otherwise the booking and
                                    // the scale reset still run.
                                    if (value != null && scaleEx.FilamentSpool != null)
                                    {
                                        
                                        FilamentSpool filamentSpoolEx =
                                            context.FilamentSpools.Where(x => x.Nfc == scaleEx.FilamentSpool.Nfc)
                                                .FirstOrDefault();

                                        Debug.Assert(filamentSpoolEx != null, nameof(filamentSpoolEx) + " != null");
                                        filamentSpoolEx.Weight = value;
                                        await context.SaveChangesAsync();

                                        
                                    }

                                   
                                    Booking.SpoolBookingFunc.FilamentSpoolBooking(flb, null);
                                    
                                    await Connection.MQTT.MqttClient.PublishStringAsync($"event/spool/update",
                                        "{}");
                                    
                                    // Resets the scale's display: identifier -1, offset 0, empty
                                    // texts and 0.
                                    await this.SendSpoolToScale(scaleEx.Description,
                                        -1,
                                        0,
                                        "",
                                        "",
                                        "",0);

                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"server/scale/event hat einen Fehler verursacht:" + ex.Message);
                        }


                    // Handles printer status traffic. Commands this class sends go to
                    // printer/{id}/datain/..., and the filter excludes them. Retained messages
                    // published by SendState on printer/{id}/status match the filter and arrive
                    // here too.
                    if (e.ApplicationMessage.Topic.StartsWith("printer") && !e.ApplicationMessage.Topic.Contains("/datain"))
                    {
                        var status = e.ApplicationMessage.ConvertPayloadToString();
                        var printerJobState = JsonConvert.DeserializeObject<PrinterJobState>(status);
                        // Each status is forwarded to Influx when that service is enabled, before
                        // any transition handling.
                        if (_influxWriteService.IsEnable) await _influxWriteService.SendPrinterStatusAsync(printerJobState);
                        
                        PrinterJobState printerJobStateLast;
                        // The previous status for this printer comes from the shared DataCenter
                        // map. On the first message for a printer it is missing, so no start or
                        // finish event can fire.
                        DataCenter.PrinterJobStates.TryGetValue(printerJobState.PrinterId, out printerJobStateLast);

                        if (printerJobStateLast != null)
                        {
                            // A print start is the change from any other state into Printing.
                            // Repeated Printing messages do not raise the event again.
                            if (printerJobState.Status == PrinterState.Printing && printerJobStateLast.Status != PrinterState.Printing)
                            {
                                PrinterJobFlag[printerJobState.PrinterId] = 1;
                                
                                
                                OnPrintStart(this, new MQTTPrinterEvent()
                                {
                                    PrinterId = printerJobState.PrinterId,
                                    PrinterState = PrinterState.Printing
                                });
                            }
                        }
                        

                        // A print finish is the change from Printing to any other state. The
                        // finish event reports Printed whatever the new status is.
                        if (printerJobStateLast != null && printerJobStateLast.Status == PrinterState.Printing &&
                            printerJobState.Status != PrinterState.Printing)
                        {
                            PrinterJobFlag[printerJobState.PrinterId] = 0;
                            
                           OnPrintFinised(this, new MQTTPrinterEvent()
                            {
                                PrinterId = printerJobState.PrinterId,
                                PrinterState = PrinterState.Printed
                            });

                           using (DataContext contextF = new DataContext())
                           {
                               var p = contextF.Printers.Where(x => x.PrinterId == printerJobState.PrinterId)
                                   .AsNoTracking().FirstOrDefault();

                               // Arms automatic power-off for printers with PowerAutoOff set to 1.
                               // It stores the printer's temperature threshold under the printer
                               // id.
                               if (p != null && p.PowerAutoOff == 1)
                               {
                                   PowerOffTrigger[printerJobStateLast.PrinterId] = p.PowerAutoOffTemp;
                               }
                           }
                        }
                        
                        var powerOffPending =
                            PowerOffTrigger.TryGetValue(printerJobState.PrinterId, out var powerOffTemp);
                        
                        // Switches the printer off once it is Printed or Idle and the nozzle
                        // temperature from the previous message is below the armed threshold.
                        // Example: threshold 50 and previous nozzle 48 triggers the switch; a
                        // previous nozzle of 50 does not. On the finishing message itself, the
                        // previous nozzle is still the printing temperature.
                        if (powerOffPending && printerJobStateLast != null  && (printerJobState.Status == PrinterState.Printed ||
                            printerJobState.Status == PrinterState.Idle) && powerOffTemp > printerJobStateLast.Nozzle)
                        {
                            using (DataContext context = new DataContext())
                            {
                                var printer = context.Printers.Include(x => x.Power)
                                    .Where(x => x.PrinterId == printerJobState.PrinterId).AsNoTracking().FirstOrDefault();

                                if (printer != null && printer.PowerAutoOff == 1 && printer.Power != null)
                                {
                                    var switchedOff = false;
                                    try
                                    {
                                        var tasmotaCommands = new TasmotaCommands(printer.Power);
                                        switchedOff = await tasmotaCommands.SwitchOff();
                                    }
                                    catch (Exception exception)
                                    {
                                        // ignore
                                    }
                                
                                    // The trigger is removed only after a confirmed switch-off. A
                                    // failed or thrown attempt leaves it armed, so the next status
                                    // message tries again.
                                    if (switchedOff) PowerOffTrigger.Remove(printer.PrinterId);
                                }
                            }
                        }
                        // Stored last, because every comparison above needs the previous status
                        // rather than this one.
                        DataCenter.PrinterJobStates[printerJobState.PrinterId] = printerJobState;
                        
                        
                       
                    }

                    // Settings request from a printer. The printer row, including its camera, is
                    // sent back on that printer's datain/settings topic with default serializer
                    // settings. An unknown id serializes as null.
                    if (e.ApplicationMessage.Topic == "server/datain/")
                    {
                        Console.WriteLine("start load settings.");
                        var payloadString = e.ApplicationMessage.ConvertPayloadToString();
                        var settings = JsonConvert.DeserializeObject<MqttPrinterSettings>(payloadString);

                        using DataContext context = new DataContext();
                        var printer = context.Printers.Include(x => x.Cam).Where(x => x.PrinterId == settings.PrinterId)
                            .FirstOrDefault();

                        var settingsJson = JsonConvert.SerializeObject(printer);
                        Console.WriteLine("data in settings.");
                        await Connection.MQTT.MqttClient.PublishStringAsync($"printer/{settings.PrinterId}/datain/settings",
                            settingsJson);
                    }

                    if (e.ApplicationMessage.Topic.StartsWith("scale"))
                    {
                        try
                        {
                            var splitTopics = e.ApplicationMessage.Topic.Split("/");

                            // Only topics of the form scale/{description}/measure are buffered.
                            // The middle segment is the same key that spoolNew and spoolExch use.
                            if (splitTopics.Length == 3 && splitTopics[2] == "measure")
                            {
                                var payloadString = e.ApplicationMessage.ConvertPayloadToString();
                                
                                var scaleDataPuffer =
                                    JsonConvert.DeserializeObject<ScaleDataPuffer>(payloadString);

                                Queue<ScaleDataPuffer> queuePuffer;
                                ScalePuffer.TryGetValue(splitTopics[1], out queuePuffer);
                                // Every reading is passed to DataCenter. Only the sampled subset
                                // below enters ScalePuffer.
                                DataCenter.addScaleData(splitTopics[1], scaleDataPuffer);

                                // The first reading from a scale without a buffer creates the
                                // queue and becomes its first entry.
                                if (queuePuffer == null)
                                {
                                    ScalePuffer.Add(splitTopics[1], new Queue<ScaleDataPuffer>());
                                    
                                    ScalePuffer[splitTopics[1]].Enqueue(new ScaleDataPuffer()
                                    {
                                        Value = scaleDataPuffer.Value,
                                        TimeStamp = DateTime.Now
                                    });
                                }
                                else
                                {
                                    var lastPuffer = queuePuffer.LastOrDefault();

                                    if (lastPuffer == null)
                                    {
                                        queuePuffer.Enqueue(new ScaleDataPuffer()
                                        {
                                            TimeStamp = DateTime.Now,
                                            Value = scaleDataPuffer.Value
                                        });

                                        // An existing but empty queue takes the reading and stops
                                        // here. This is the last topic branch, so the return skips
                                        // nothing else.
                                        return;
                                    }
                                    
                                    // A reading is kept only if the newest kept entry is more than
                                    // three seconds old. Example: entries at 0 s, then readings at
                                    // 2 s (ignored), 4 s, 8 s and 12 s give a queue of 4, 8 and 12
                                    // after the oldest is dropped.
                                    if ((DateTime.Now - lastPuffer.TimeStamp).TotalSeconds > 3)
                                    {
                                        queuePuffer.Enqueue(new ScaleDataPuffer()
                                        {
                                            TimeStamp = DateTime.Now,
                                            Value = scaleDataPuffer.Value
                                        });
                                        
                                        
                                        // Keeps at most three sampled entries, so the oldest entry
                                        // read by spoolExch lags the newest by more than six
                                        // seconds once the queue is full.
                                        if (queuePuffer.Count > 3)
                                        {
                                            queuePuffer.Dequeue();
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            Console.WriteLine("Messdaten der Waage konnten nicht gepuffert werden:" + exception.Message);
                        }
                    }
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception.Message);
                }
            };
            // Set even when the handler was already attached, so every later call skips the
            // registration.
            _handlerAttached = true;

            await MqttClient.ConnectAsync(options, CancellationToken.None);
            // Subscriptions are made after each successful connect, so they are set up again
            // whenever the loop reconnects. Quality of service 1 means messages may arrive more
            // than once.
            await MqttClient.SubscribeAsync("server/#", MqttQualityOfServiceLevel.AtLeastOnce);
            await MqttClient.SubscribeAsync("scale/#", MqttQualityOfServiceLevel.AtLeastOnce);
            await MqttClient.SubscribeAsync("printer/#", MqttQualityOfServiceLevel.AtLeastOnce);

            Console.WriteLine("The MQTT client is connected.");
        }

        /// <summary>
        /// Publishes spool details to scale/{description}/datain/spool as a JSON object whose
        /// property names are written in lowercase-first form.
        /// </summary>
        public async Task SendSpoolToScale(string scaleDescription, int Identifier, int offset, string color, string manufacturer, string description, int weightNew)
        {
            var s = new {
                offset = offset,
                identifier = Identifier,
                description = description,
                manufacturer = manufacturer,
                weightNew = weightNew,
                color = color,
            };
            
            string jsonString = JsonConvert.SerializeObject(s);
            
            await MqttClient.PublishStringAsync($"scale/"+scaleDescription+"/datain/spool", jsonString);
        }

        public static MqttClientFactory MqttFactory { get; set; } = new MqttClientFactory();
        public static IMqttClient MqttClient { get; set; } = MqttFactory.CreateMqttClient();

        public async Task StartPrintJob(Printer printer, string file)
        {
            string gcode = "";

            // Files are resolved under data/files in the application's base directory.
            var baseFolder = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "/data/files/");
            var path = System.IO.Path.GetFullPath(baseFolder + file);

            // GetFullPath collapses ".." segments, so a name such as "../x.gcode" resolves outside
            // the base folder and returns without publishing anything. Missing files are also
            // skipped silently.
            if (!path.StartsWith(baseFolder, StringComparison.Ordinal))
            {
                return;
            }

            if (!System.IO.File.Exists(path))
            {
                return;
            }

            using (StreamReader sr = new StreamReader(path))
            {
                // The whole G-code file is read into memory and sent inside a single JSON message.
                gcode = sr.ReadToEnd();
            }

            var printjob = new MqttPrintjob() {Print = file, Gcode = gcode};

            string jsonString = JsonConvert.SerializeObject(printjob);

            await Connection.MQTT.MqttClient.PublishStringAsync(
                $"printer/{printer.PrinterId}/datain/print", jsonString);
        }

        public async Task SetPrinterFree(Printer printer)
        {
            // The payload is the numeric value of PrinterState.Idle as plain text, not JSON.
            await Connection.MQTT.MqttClient.PublishStringAsync(
                $"printer/{printer.PrinterId}/datain/state", ((int)PrinterState.Idle).ToString());
        }

        public async Task InfoFileUpload(FileGroup fileGroup, string gcode, int jobFileId, int printerGroupId)
        {
            // Serialized with default settings, so the properties keep their PascalCase names.
            var s = new
            {
                FileGroupId = fileGroup.FileGroupId,
                Name = fileGroup.Name,
                JobFileId = jobFileId,
                PrinterGroupId = printerGroupId
            };

            string jsonString = JsonConvert.SerializeObject(s);
            await Connection.MQTT.MqttClient.PublishStringAsync(
                $"info/fileupload", jsonString);
        }
        
        /// <summary>
        /// Publishes only while connected; otherwise the status is dropped. The retain flag lets
        /// the broker keep the latest status for later subscribers.
        /// </summary>
        public async void SendState(Printer printer, PrinterJobState printerJobState)
        {
            if (MqttClient.IsConnected)
            {
                string jsonString = JsonConvert.SerializeObject(printerJobState, _serializerSettings);

                await MqttClient.PublishStringAsync($"printer/{printer.PrinterId}/status", jsonString,
                    retain: true);
            }
        }
        
        /// <summary>
        /// Publishes the given text unchanged as the retained status of the power device, and only
        /// while connected.
        /// </summary>
        public async void SendTasmotaState(Power power, string printerJobState)
        {
            if (MqttClient.IsConnected)
            {

                await MqttClient.PublishStringAsync($"power/{power.PowerId}/status", printerJobState,
                    retain: true);
            }
        }

       
        
        
        /// <summary>
        /// Camel-cased and not retained. Unlike SendState, it does not check the connection before
        /// publishing.
        /// </summary>
        public async Task SendFilamentUpdate(FilamentSpool filamentSpool)
        {
            string jsonString = JsonConvert.SerializeObject(filamentSpool, _serializerSettings);

            await MqttClient.PublishStringAsync($"spool/{filamentSpool.FilamentSpoolId}/status", jsonString);
        }
        
        public async Task SendPrintJobLog(PrintJobLog printJobLog)
        {
            string jsonString = JsonConvert.SerializeObject(printJobLog, _serializerSettings);

            await MqttClient.PublishStringAsync($"printJobLog/{printJobLog.PrinterId}", jsonString);
        }
        
        /// <summary>
        /// Sampled scale readings keyed by scale description. The measure branch fills each queue,
        /// spoolNew clears and seeds it, and spoolExch reads its oldest entry.
        /// </summary>
        public static Dictionary<string, Queue<ScaleDataPuffer>> ScalePuffer { get; set; } = new Dictionary<string, Queue<ScaleDataPuffer>>();

        /// <summary>
        /// Printer id mapped to the nozzle temperature below which the printer is switched off.
        /// Entries are added when a print finishes and removed after a successful switch-off.
        /// </summary>
        public static Dictionary<int, int> PowerOffTrigger { get; set; } = new Dictionary<int, int>();  
        /// <summary>
        /// Printer id mapped to 1 when a print starts and 0 when it finishes.
        /// </summary>
        public static Dictionary<int, int> PrinterJobFlag { get; set; } = new Dictionary<int, int>();  
    }
}
