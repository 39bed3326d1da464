/*
 * Keeps each printer's job queue moving using MQTT printer events. Each message on
 * server/printer/event stores the printer's new state. While printing, it then either sends the
 * current job's file or picks a job. After a finished print, it counts the print and assigns the
 * next job. Finished and HandleNextJob each open their own DataContext and reload the printer's
 * job by id.
 */
using LocalBackend.Connection;
using Entity;
using Microsoft.EntityFrameworkCore;
using Model;
using Model.Helper.Mqtt;
using MQTTnet;
using Newtonsoft.Json;
using Serilog;

namespace LocalBackend.Scheduler;

public class Scheduler : LocalBackend.Scheduler.IScheduler
{
    private readonly MQTT _mqtt;

    public Scheduler(MQTT mqtt)
    {
        _mqtt = mqtt;
        // The handler is attached to the static client, so events are handled only after a
        // Scheduler has been constructed.
        MQTT.MqttClient.ApplicationMessageReceivedAsync += MqttClient_ApplicationMessageReceivedAsync;
    }

    private async Task MqttClient_ApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs e)
    {
        if (e.ApplicationMessage.Topic == "server/printer/event")
        {
            var str = e.ApplicationMessage.ConvertPayloadToString();
            var printerEvent = JsonConvert.DeserializeObject<MQTTPrinterEvent>(str);

            using (DataContext dataContext = new DataContext())
            {
                var printer = dataContext.Printers.FirstOrDefault(x => x.PrinterId == printerEvent.PrinterId);
                if (printer == null) return;
                printer.PrinterState = printerEvent.PrinterState;
                dataContext.SaveChanges();

                if (printer.PrinterState == PrinterState.Printing && printer.CurrentPrintJobId != null)
                {
                    // The filtered Include loads only job files of the printer's group. An empty
                    // list therefore means there is no file for this group, and the handler
                    // returns without counting a start.
                    var printJob = dataContext.PrintJobs.Include(x =>
                        x.JobFilePrintJobs.Where(x => x.JobFile.PrinterGroupId == printer.PrinterGroupId)).ThenInclude(x => x.JobFile).ThenInclude(x => x.FileGroup).Include(x => x.PrinterPrintJobs).Where(x => x.PrintJobId == printer.CurrentPrintJobId).FirstOrDefault();
                    if (printJob == null || printJob.JobFilePrintJobs.Count == 0) return;
                    printJob.CountStarted++;
                    await dataContext.SaveChangesAsync();

                    var jobFile = printJob.JobFilePrintJobs.First().JobFile;
                    // The file name is the group id, an underscore, then the job file id plus
                    // .gcode; group 3 and file 17 give 3_17.gcode.
                    _mqtt.StartPrintJob(printer, printer.PrinterGroupId + "_" + jobFile.JobFileId + ".gcode");
                }

                // Here a job is only assigned; no start command is sent.
                if (printer.PrinterState == PrinterState.Printing && printer.CurrentPrintJobId == null)
                {
                    await HandleNextJob(printer);
                }

                if (printer.PrinterState == PrinterState.Printed)
                {
                    await Finished(printer);
                    await HandleNextJob(printer);
                }
            }
        }
    }

    private async Task<bool> Finished(Printer printer)
    {
        using (DataContext dataContext = new DataContext())
        {
            var printJob = dataContext.PrintJobs.Where(x=> x.PrintJobId == printer.CurrentPrintJobId).FirstOrDefault();
            if (printJob != null)
            {
                printJob.CountFinished++;
                // With CountTotal 3, the job becomes Finished on its third counted print, and
                // HandleNextJob then skips it.
                if (printJob.CountFinished >= printJob.CountTotal)
                {
                    printJob.IsFinished = IsFinished.Finished;
                }

                await dataContext.SaveChangesAsync();
                return true;
            }
        }

        // False when the printer has no current job id or that job no longer exists.
        return false;
    }

    private async Task<PrintJob> HandleNextJob(Printer printer)
    {
        using (DataContext dataContext = new DataContext())
        {
            // Takes the lowest Prio among unfinished jobs linked to this printer, or null when
            // none is left, which clears CurrentPrintJobId.
            var nextJob = await dataContext.PrinterPrintJobs
                .Where(x => x.PrinterId == printer.PrinterId && x.PrintJob != null && x.PrintJob.IsFinished != IsFinished.Finished)
                .Select(x => x.PrintJob).OrderBy(x => x.Prio).FirstOrDefaultAsync();
            var dbPrinter = await dataContext.Printers.FirstAsync(x => x.PrinterId == printer.PrinterId);
            dbPrinter.CurrentPrintJobId = nextJob?.PrintJobId;
            await dataContext.SaveChangesAsync();
            return nextJob;
        }
    }

    public async void JobPlanning(PrinterGroup printerGroup)
    {
    }
}
