/*
 * Keeps one KlipperWorker per Klipper-type printer and routes commands to the worker whose Printer
 * has the same PrinterId. The constructor triggers Load, which starts a worker for each Klipper
 * printer read from the database. Reset and stop are requested by setting the worker's Reset or
 * Stop flag rather than by replacing the worker. Starting a print first zeroes the worker's
 * filament counters.
 */
using Model;
using Entity;
using Microsoft.EntityFrameworkCore;
using LocalBackend.Connection;

namespace LocalBackend
{
    public class KlipperScheduler
    {
        public ICollection<KlipperWorker> Worker { get; set; }
        private readonly Filament _filament;
        private readonly MQTT _mqtt;
        public KlipperScheduler(MQTT mqtt, Filament filament) 
        {
            _filament = filament;
            _mqtt = mqtt;
            Load();
        }

        private async void Load()
        {
            // This runs before the first await, so Worker is already a list when the constructor
            // returns, even while the query is still running.
            Worker = new List<KlipperWorker>();
            using DataContext context = new DataContext();
            List<Printer> printer = await context.Printers.Where(x => x.PrinterType == PrinterType.Klipper).AsNoTracking().ToListAsync();
            foreach (var p in printer)
            {
                var w = new KlipperWorker(_mqtt, _filament);
                w.Start(p);
                Worker.Add(w);
            }
        }

        public void ResetOrCreatePrinter(Printer printer)
        {
            if (printer.PrinterType == PrinterType.Klipper)
            {
                // If two workers share a PrinterId, only the first is used.
                var w = Worker.Where(x => x.Printer.PrinterId == printer.PrinterId).FirstOrDefault();
                if (w == null)
                {
                    var k = new KlipperWorker(_mqtt, _filament);
                    k.Start(printer);
                    Worker.Add(k);
                }
                else
                {
                    // The running worker is kept and only flagged; a new worker is created only
                    // for an unknown PrinterId.
                    w.Reset = true;
                }
            }
        }

        public void StopPrinter(Printer printer)
        {
            if (printer.PrinterType == PrinterType.Klipper)
            {
                var w = Worker.Where(x => x.Printer.PrinterId == printer.PrinterId).FirstOrDefault();
                if (w != null) w.Stop = true;
            }
        }

        public void FilamentChange(Printer printer)
        {
            // Unlike reset and stop, there is no PrinterType check here; the lookup alone decides.
            var p = Worker.Where(x => x.Printer.PrinterId == printer.PrinterId).FirstOrDefault();
            if(p != null)p.FilamentChange();
        }

        public async void SendFileAndStartAsync(Printer printer)
        {
            var p = Worker.Where(x => x.Printer.PrinterId == printer.PrinterId).FirstOrDefault();
            if(p != null)
            {
                // The counters are zeroed before the upload, so the filament count for the new job
                // starts at 0.
                ResetFilament(printer);
                await p.SendFileAndStartAsync(printer);
            }
        }

        public void ResetFilament(Printer printer)
        {
            var p = Worker.Where(x => x.Printer.PrinterId == printer.PrinterId).FirstOrDefault();
            if (p != null)
            {
                p.FilamentLast = 0;
                p.Filament = 0;
            }
        }
    }
    
}
