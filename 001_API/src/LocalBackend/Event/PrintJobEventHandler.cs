/*
 * Keeps print job records in the database in step with MQTT printer start and finish events. On
 * start it stores a PrintJobLog with start time, scale weight, spool id and energy counter, unless
 * the printer's newest log is under three minutes old, in which case that log is reopened. On
 * finish it fills in end weight and end energy on the newest log and derives filament and power
 * costs. Each handler uses its own DataContext and publishes the saved log through the MQTT
 * instance that raised the event.
 */
using Entity;
using LocalBackend.Connection;
using LocalBackend.Data;
using Microsoft.EntityFrameworkCore;
using Model;
using Model.Helper;
using Model.Helper.Mqtt;
using Serilog;

namespace LocalBackend.Event
{
    public class PrintJobEventHandler
    {
        /// <summary>
        /// Handling starts once an instance exists, because the handlers subscribe to static MQTT
        /// events. Nothing here unsubscribes them.
        /// </summary>
        public PrintJobEventHandler()
        {
            MQTT.OnPrintFinised += MQTT_OnPrintFinised;
            MQTT.OnPrintStart += MQTT_OnPrintStart;
        }

        private async void MQTT_OnPrintStart(object? sender, MQTTPrinterEvent e)
        {
            // The event sender is cast to MQTT and used at the end to publish the log.
            MQTT mqtt = (MQTT)sender;
            PrintJobLog printJobLog = new() { TimeStart = DateTime.Now, PrinterId = e.PrinterId };

            using DataContext context = new();
            Printer? printer = context.Printers.Include(x => x.FilamentScale).Where(x=>x.PrinterId == e.PrinterId).FirstOrDefault();
            if (printer == null) return;
            // The newest log for this printer is found by ordering on Created and taking the last
            // one.
            PrintJobLog? lastprint = context.PrintJobLogs.OrderBy(x => x.Created).Where(x => x.PrinterId == e.PrinterId).LastOrDefault();
            //wird nur in einer gewissen zeit erneut gestartet wird ein alter log wieder verwendet
            if (lastprint != null && !(lastprint.Created < DateTime.Now.AddMinutes(-3)))
            {
                // Example: a log created two minutes ago is reopened by clearing TimeEnd and
                // IsFinished, and no new log or MQTT message is produced. A log created four
                // minutes ago falls through, and a new log is created.
                lastprint.TimeEnd = null;
                lastprint.IsFinished = 0;
                await context.SaveChangesAsync();
                return;
            }

            try
            {
                if (printer?.FilamentScale != null)
                {
                    // Scale buffers are keyed by the scale's Description. For an unknown key,
                    // FirstOrDefault yields a default pair whose Value is null, so the start
                    // weight stays unset. The newest reading is the last item in the queue.
                    Queue<ScaleDataPuffer>? scaleState = MQTT.ScalePuffer.Where(x => x.Key == printer.FilamentScale.Description).FirstOrDefault().Value;
                    if (scaleState != null)
                    {
                        //start weight
                        printJobLog.FilamentStart = scaleState.Last().Value;
                    }

                    //spool id
                    printJobLog.FilamentSpoolId = printer.FilamentScale.FilamentSpoolId;
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "printerPrintJob not found");
            }

            try
            {
                // DataCenter.Power is indexed directly, so a power id with no entry throws. That
                // is logged as a warning and leaves PowerStart unset.
                if (printer.PowerId != null)
                {
                    //start Power
                    printJobLog.PowerStart = (decimal)DataCenter.Power[(int)printer.PowerId].State.StatusSNS.ENERGY.Total;
                }
            }
            catch (Exception ex)
            {

                Log.Warning(ex, "PowerStart not found");
            }


            context.Add(printJobLog);
            await context.SaveChangesAsync();

            mqtt.SendPrintJobLog(printJobLog);
        }
        private async void MQTT_OnPrintFinised(object? sender, MQTTPrinterEvent e)
        {
            MQTT mqtt = (MQTT)sender;

            // Stays 0 when there is no scale or no buffered reading, so the recorded end weight is
            // then 0.
            int filamentEnd = 0;
            using DataContext context = new();
            // Loaded without tracking because it is only read. Only the log fetched below is
            // tracked and saved.
            var printer = context.Printers.Include(x => x.FilamentScale).ThenInclude(x => x.FilamentSpool).ThenInclude(x=>x.FilamentType).AsNoTracking().Where(x => x.PrinterId == e.PrinterId).FirstOrDefault();

            if (printer?.FilamentScale != null) {
                Queue<ScaleDataPuffer>? scaleState = MQTT.ScalePuffer.Where(x => x.Key == printer.FilamentScale.Description).FirstOrDefault().Value;               
                if (scaleState != null)
                {
                    //end weight
                    filamentEnd = scaleState.Last().Value;
                }
            }


            // As on start, the most recently created log for the printer is treated as the running
            // job and closed.
            PrintJobLog? printJobLog = context.PrintJobLogs.OrderBy(x => x.Created).Where(x => x.PrinterId == e.PrinterId).LastOrDefault();
            if (printJobLog != null)
            {
                printJobLog.TimeEnd = DateTime.Now;
                printJobLog.FilamentEnd = filamentEnd;
                printJobLog.IsFinished = 1;

                //Calc
                try
                {
                    if (printer?.FilamentScale != null)
                    {
                        if (printer?.FilamentScale.FilamentSpool != null)
                        {
                            if (printer?.FilamentScale.FilamentSpool.FilamentType != null)
                            {
                                if (printer?.FilamentScale.FilamentSpool.FilamentType.Cost != null)
                                {
                                    var filamentCost = printer.FilamentScale.FilamentSpool.FilamentType.Cost;

                                    var filament = (int)printJobLog.FilamentStart - filamentEnd;
                                    // Filament cost is the type's cost scaled by the used weight
                                    // relative to a new spool's weight. Example: cost 20, start
                                    // 800, end 750 and WeightNew 1000 give 20 × 50 / 1000 = 1.0.
                                    printJobLog.CostFilament = filamentCost * filament / (decimal?)printer?.FilamentScale?.FilamentSpool?.WeightNew;

                                }

                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                    Log.Warning(ex, "calc cost error");
                }

                try
                {
                    if (printer.PowerId != null)
                    {
                        printJobLog.PowerEnd = (decimal)DataCenter.Power[(int)printer.PowerId].State.StatusSNS.ENERGY.Total;

                        // CostHour is parsed with invariant culture, so a decimal point is
                        // expected. Any unparsable value falls back to 0.35.
                        string? cost = context.Settings.Where(x => x.Type == EnumSettings.CostHour).FirstOrDefault().Value;

                        decimal parsedResult = 0.35m;
                        if (!decimal.TryParse(cost, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedResult))
                        {
                            parsedResult = 0.35m;
                        }

                        // Power cost multiplies the energy counter difference by that rate.
                        // Example: a start of 10.2 and an end of 10.6 give 0.4 × 0.35 = 0.14.
                        decimal? totalpower = printJobLog.PowerEnd - printJobLog.PowerStart;

                        printJobLog.CostPower = totalpower.Value * parsedResult;
                    }
                }
                catch (Exception ex)
                {

                    Log.Warning(ex, "calc total cost error");
                }

                // One save stores the closing fields and both costs. A failure inside either cost
                // block only leaves that cost unset; it does not stop the save.
                await context.SaveChangesAsync();


                mqtt.SendPrintJobLog(printJobLog);
            }



        }
    }
}
