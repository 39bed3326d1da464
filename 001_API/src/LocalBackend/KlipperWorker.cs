/*
 * Polls one Klipper printer's HTTP API once a second from a background task, turns each reply into
 * a PrinterJobState and publishes it over MQTT. If the poll fails, it publishes an Offline state
 * instead. While polling, it tracks filament use as the difference between successive cumulative
 * readings and books it to the printer's spool whenever more than 1 has built up. Start must run
 * first, because the other methods read Printer.Ip. FilamentChange and the loop share the Reset
 * flag, and Stop ends polling. SendFileAndStartAsync and CancelPrint act on the printer directly.
 */
using Microsoft.EntityFrameworkCore;
using Model;
using Model.Helper;
using Newtonsoft.Json;
using RestSharp;

namespace LocalBackend
{
    public class KlipperWorker
    {
        public Model.Printer? Printer { get; set; }
        public Boolean Reset { get; set; }
        public Boolean Stop { get; set; }
        /// <summary>
        /// Filament use not yet booked. It grows by the change in each reading and is cleared once
        /// booked.
        /// </summary>
        public Double Filament { get; set; }
        /// <summary>
        /// The last cumulative filament value, so that each poll adds only the new amount.
        /// </summary>
        public Double FilamentLast { get; set; }

        public PrinterJobState? LastPrinterJobState { get; set; }

        /// <summary>
        /// Set to 1 when the printer reports "complete". After that, "standby" maps to Error
        /// instead of Idle.
        /// </summary>
        public int FinishedFlag { get; set; } = 0;
        
        private readonly Connection.MQTT _mqtt;
        private Filament _filament;

        public KlipperWorker(Connection.MQTT mqtt, Filament filament)
        {
            _filament = filament;
            _mqtt = mqtt;
        }

        public void Start(Printer printer)
        {
            Printer = printer;
            Work();
        }

        /// <summary>
        /// Reloads the printer row by id, so changes such as a new spool are picked up, and clears
        /// the filament counters. It then starts a detached loop. An exception ends the loop after
        /// a one-second pause, and nothing restarts it.
        /// </summary>
        private async void Work()
        {
            using var context = new Entity.DataContext();
            Printer = context.Printers.Where(x => x.PrinterId == Printer!.PrinterId).FirstOrDefault();

            Filament = 0;
            FilamentLast = 0;
            
            _ = Task.Run(async () =>
            {
                try
                {
                    do
                    {
                        await GetStateAsync();
                        Thread.Sleep(1000);

                        // On Reset, a fresh Work call starts a new loop and this one breaks.
                        // Exactly one loop keeps running.
                        if (Reset)
                        {
                            Reset = false;
                            Work();
                            break;
                        }
                    } while (Stop == false);
                }
                catch (Exception e)
                {
                    Thread.Sleep(1000);
                }
            });
        }

        /// <summary>
        /// Takes effect on the loop's next pass, at most about one second later.
        /// </summary>
        public void FilamentChange()
        {
            Reset = true;
        }

        /// <summary>
        /// Any failure, including an unreachable host or a reply that cannot be parsed, is caught.
        /// The printer is then reported as Offline with zero temperatures.
        /// </summary>
        private async Task GetStateAsync()
        {
            try
            {
                using var client = new RestClient(@"http://" + Printer!.Ip + @"/");
                var request =
                    new RestRequest(
                        "printer/objects/query?gcode_move&toolhead&extruder=target,temperature&heater_bed&print_stats&display_status",
                        Method.Get);
                RestResponse response = await client.GetAsync(request);

                var root = JsonConvert.DeserializeObject<Klipper.RootKlipperResult>(response.Content);
                var state = ConvertToState(Printer, root);

                _mqtt.SendState(Printer, state);
            }
            catch (Exception e)
            {
                var offline = new Model.Helper.PrinterJobState()
                {
                    Nozzle = 0,
                    Bed = 0,
                    BedTarget = 0,
                    NozzleTarget = 0,
                    Status = PrinterState.Offline,
                    PrinterId = Printer!.PrinterId,
                };
                _mqtt.SendState(Printer, offline);
            }
        }

        private Model.Helper.PrinterJobState ConvertToState(Model.Printer printer, Klipper.RootKlipperResult klipperData)
        {
            int secStampTotal = 0;
            int secStampPast = 0;
            
            var model = new PrinterJobState();
            model.PrinterId = printer.PrinterId;

            // Each value goes through ToString and decimal.Parse, so this depends on the current
            // culture's number format.
            model.Bed = decimal.Parse(klipperData.result.status.heater_bed.temperature.ToString());
            model.Nozzle = decimal.Parse(klipperData.result.status.extruder.temperature.ToString());
            model.BedTarget = decimal.Parse(klipperData.result.status.heater_bed.target.ToString());
            model.NozzleTarget = decimal.Parse(klipperData.result.status.extruder.target.ToString());
            // Example: a progress of 0.4567 gives 45.67.
            model.Percent = decimal.Parse(Math.Round(klipperData.result.status.display_status.progress * 100, 2).ToString());
            model.File = klipperData.result.status.print_stats.filename;
            
            try
            {
                // The total is the elapsed time scaled up by the percentage. Example: 600 s at 25
                // gives 600 / 25 * 100 = 2400 s total, 600 s past and 1800 s remaining. At 0
                // percent the decimal division throws, so both values stay 0.
                secStampTotal = Convert.ToInt32(Convert.ToDecimal(klipperData.result.status.print_stats.print_duration.ToString()) / model.Percent * 100);
                secStampPast = Convert.ToInt32(Convert.ToDecimal(klipperData.result.status.print_stats.print_duration.ToString()));
            }
            catch (Exception e) { }
            
            model.SecTimeTotal = secStampTotal;
            model.SecTimePast = secStampPast;
            model.SecTimeRemaining = secStampTotal - secStampPast;

            
            // Example: a filament_used of 500 gives 1.5. Starting from FilamentLast 0, Filament
            // becomes 1.5, which is over 1, so it is booked and cleared.
            var filamentMm = 3 * klipperData.result.status.print_stats.filament_used / 1000;
            Filament += (filamentMm - FilamentLast);
            FilamentLast = filamentMm;

            // A cumulative value lower than the last one, as at the start of a new print, makes
            // the change negative. The clamp stops that from subtracting from later use.
            if (Filament < 0)
            {
                Filament = 0;
            }
            if (Filament > 1)
            {
                // Without an assigned spool, the amount is thrown away rather than kept.
                if (printer.FilamentSpoolId != null)
                    _filament.BookFilament((int)printer.FilamentSpoolId, Filament);

                Filament = 0;
            }

            switch (klipperData.result.status.print_stats.state)
            {
                // Status is left at its default here. Any state not listed also leaves it at its
                // default.
                case "complete":
                    FinishedFlag = 1;
                    break;
                case "standby":
                    if (FinishedFlag == 0)
                    {
                        model.Status = PrinterState.Idle;
                    }
                    else
                    {
                        model.Status = PrinterState.Error;
                    }
                    break;
                case "printing":
                    model.Status = PrinterState.Printing;
                    break;
                case "error":
                    model.Status = PrinterState.Offline;
                    break;
            }

            LastPrinterJobState = model;
            return model;
        }

        public async void CancelPrint()
        {
            var client = new RestClient(@"http://" + Printer!.Ip + @"/");
            var request = new RestRequest("/printer/print/cancel");
            await client.PostAsync(request);
        }

        private async void DeleteFile(String name)
        {
            var client = new RestClient(@"http://" + Printer!.Ip + @"/");
            var request = new RestRequest("server/files/" + name);
            await client.DeleteAsync(request);
        }

        /// <summary>
        /// Nothing happens when the job has no files for the printer's group. Only the first
        /// matching file is sent.
        /// </summary>
        public async Task SendFileAndStartAsync(Printer printer)
        {
            using var context = new Entity.DataContext();
            
            // The filtered Include loads only the job files that belong to this printer's group.
            PrintJob? job = await context.PrintJobs.Where(x => x.PrintJobId == printer.CurrentPrintJobId)
                .Include(x => x.JobFilePrintJobs.Where(x => x.JobFile.PrinterGroupId == printer.PrinterGroupId))
                .ThenInclude(x => x.JobFile)
                .FirstOrDefaultAsync();
            if (job!.JobFilePrintJobs.Count() == 0) return;

            String path = AppDomain.CurrentDomain.BaseDirectory + 
                                $"/data/files/{printer.PrinterGroupId}_{job.JobFilePrintJobs.First().JobFileId}.gcode";

            using var handler = new HttpClientHandler();

            using var httpClient = new HttpClient(handler);
            var request =new HttpRequestMessage(HttpMethod.Post, "http://" + printer.Ip + "/server/files/upload");
            var multipartContent = new MultipartFormDataContent();
            // The "print" form field set to "true" asks the host to start printing once the upload
            // finishes.
            multipartContent.Add(new StringContent("true"), "print");
            multipartContent.Add(new ByteArrayContent(System.IO.File.ReadAllBytes(path)), "file", System.IO.Path.GetFileName(path));
            request.Content = multipartContent;

            var response = await httpClient.SendAsync(request);
            // A non-success HTTP status throws to the caller.
            response.EnsureSuccessStatusCode();
        }
    }
}
