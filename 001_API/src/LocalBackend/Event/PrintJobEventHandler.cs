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
        public PrintJobEventHandler()
        {
            MQTT.OnPrintFinised += MQTT_OnPrintFinised;
            MQTT.OnPrintStart += MQTT_OnPrintStart;
        }

        private async void MQTT_OnPrintStart(object? sender, MQTTPrinterEvent e)
        {
            MQTT mqtt = (MQTT)sender;
            PrintJobLog printerPrintJob = new() { TimeStart = DateTime.Now, PrinterId = e.PrinterId };

            using DataContext l = new();
            Printer? printer = l.Printers.Include(x => x.FilamentScale).Where(x=>x.PrinterId == e.PrinterId).FirstOrDefault();
            if (printer == null) return;
            PrintJobLog? lastprint = l.PrintJobLogs.OrderBy(x => x.Created).Where(x => x.PrinterId == e.PrinterId).LastOrDefault();
            //wird nur in einer gewissen zeit erneut gestartet wird ein alter log wieder verwendet
            if (lastprint != null && !(lastprint.Created < DateTime.Now.AddMinutes(-3)))
            {
                lastprint.TimeEnd = null;
                lastprint.IsFinished = 0;
                await l.SaveChangesAsync();
                return;
            }

            try
            {
                if (printer?.FilamentScale != null)
                {
                    Queue<ScaleDataPuffer>? scaleState = MQTT.ScalePuffer.Where(x => x.Key == printer.FilamentScale.Description).FirstOrDefault().Value;
                    if (scaleState != null)
                    {
                        //start weight
                        printerPrintJob.FilamentStart = scaleState.Last().Value;
                    }

                    //spool id
                    printerPrintJob.FilamentSpoolId = printer.FilamentScale.FilamentSpoolId;
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "printerPrintJob not found");
            }

            try
            {
                if (printer.PowerId != null)
                {
                    //start Power
                    printerPrintJob.PowerStart = (decimal)DataCenter.Power[(int)printer.PowerId].State.StatusSNS.ENERGY.Total;
                }
            }
            catch (Exception ex)
            {

                Log.Warning(ex, "PowerStart not found");
            }


            l.Add(printerPrintJob);
            await l.SaveChangesAsync();

            mqtt.SendPrintJobLog(printerPrintJob);
        }
        private async void MQTT_OnPrintFinised(object? sender, MQTTPrinterEvent e)
        {
            MQTT mqtt = (MQTT)sender;

            int filamentEnd = 0;
            using DataContext l = new();
            var printer = l.Printers.Include(x => x.FilamentScale).ThenInclude(x => x.FilamentSpool).ThenInclude(x=>x.FilamentType).AsNoTracking().Where(x => x.PrinterId == e.PrinterId).FirstOrDefault();

            if (printer?.FilamentScale != null) {
                Queue<ScaleDataPuffer>? scaleState = MQTT.ScalePuffer.Where(x => x.Key == printer.FilamentScale.Description).FirstOrDefault().Value;               
                if (scaleState != null)
                {
                    //end weight
                    filamentEnd = scaleState.Last().Value;
                }
            }


            PrintJobLog? printerPrintJob = l.PrintJobLogs.OrderBy(x => x.Created).Where(x => x.PrinterId == e.PrinterId).LastOrDefault();
            if (printerPrintJob != null)
            {
                printerPrintJob.TimeEnd = DateTime.Now;
                printerPrintJob.FilamentEnd = filamentEnd;
                printerPrintJob.IsFinished = 1;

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
                                    var speicher = printer.FilamentScale.FilamentSpool.FilamentType.Cost;

                                    var filament = (int)printerPrintJob.FilamentStart - filamentEnd;
                                    printerPrintJob.CostFilament = speicher * filament / (decimal?)printer?.FilamentScale?.FilamentSpool?.WeightNew;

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
                        printerPrintJob.PowerEnd = (decimal)DataCenter.Power[(int)printer.PowerId].State.StatusSNS.ENERGY.Total;

                        string? cost = l.Settings.Where(x => x.Type == EnumSettings.CostHour).FirstOrDefault().Value;

                        decimal parsedResult = new(35, 0, 0, false, 2);
                        if (!decimal.TryParse(cost, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedResult))
                        {
                            parsedResult = new(35, 0, 0, false, 2);
                        }

                        decimal? totalpower = printerPrintJob.PowerEnd - printerPrintJob.PowerStart;

                        printerPrintJob.CostPower = totalpower.Value * parsedResult;
                    }
                }
                catch (Exception ex)
                {

                    Log.Warning(ex, "calc total cost error");
                }

                await l.SaveChangesAsync();


                mqtt.SendPrintJobLog(printerPrintJob);
            }



        }
    }
}
