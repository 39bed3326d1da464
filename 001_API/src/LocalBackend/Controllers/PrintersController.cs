/*
 * Exposes printer records stored through the EF Core DataContext over HTTP, and keeps the printer
 * schedulers in step with them. After a printer is created, updated or deleted, the change is
 * saved first and then passed to the scheduler for that printer's type. Klipper printers are
 * reset, created or stopped one at a time, while any Bambu change restarts the whole Bambu
 * scheduler. Freeing a printer goes to the Klipper scheduler or to MQTT, based on the type stored
 * in the database.
 */
using Entity;
using LocalBackend.Connection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Model;

namespace LocalBackend.Controllers;

[Route("api/[controller]")]
[ApiController]
public class PrintersController : ControllerBase
{
    private readonly DataContext _context;
    private readonly MQTT _mqtt;
    private readonly KlipperScheduler _klipperScheduler;
    private readonly BambuScheduler _bambuScheduler;

    public PrintersController(DataContext context, MQTT mqtt, KlipperScheduler klipperScheduler, BambuScheduler bambuScheduler)
    {
        _context = context;
        _mqtt = mqtt;
        _klipperScheduler = klipperScheduler;
        _bambuScheduler = bambuScheduler;
    }

    // GET: api/Printers
    [HttpGet]
    public async Task<ActionResult<IEnumerable<Printer>>> GetPrinters()
    {
        // Loads each printer's spool, the spool's filament type and the scale. The single-printer
        // lookup below loads the spool and its type but not the scale.
        return await _context.Printers.Include(x => x.FilamentSpool).ThenInclude(x => x.FilamentType).Include(x=>x.FilamentScale).ToListAsync();
    }

    // GET: api/Printers/5
    [HttpGet("{id}")]
    public async Task<ActionResult<Printer>> GetPrinter(int id)
    {
        var printer = await _context.Printers.Where(x => x.PrinterId == id).Include(x => x.FilamentSpool).ThenInclude(x => x.FilamentType)
            .FirstOrDefaultAsync();

        if (printer == null)
        {
            return NotFound();
        }

        return printer;
    }

    // PUT: api/Printers/5
    [HttpPut("{id}")]
    public async Task<IActionResult> PutPrinter(int id, Printer printer)
    {
        if (id != printer.PrinterId)
        {
            return BadRequest();
        }

        // Marks the whole entity as modified without loading it first, so every mapped column is
        // overwritten with the values from the request body.
        _context.Entry(printer).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // A concurrency failure on a row that no longer exists becomes a 404. Any other
            // concurrency failure is rethrown.
            if (!PrinterExists(id))
            {
                return NotFound();
            }
            else
            {
                throw;
            }
        }

        // Schedulers are told only after the save succeeds. Printer types other than these two get
        // no scheduler call.
        switch (printer.PrinterType)
        {
            case PrinterType.Klipper:
                    _klipperScheduler.ResetOrCreatePrinter(printer);
                break;
                case PrinterType.Bambu:
                    _bambuScheduler.Restart();
                    break;
        }
       

        return NoContent();
    }

    // POST: api/Printers
    [HttpPost]
    public async Task<ActionResult<Printer>> PostPrinter(Printer printer)
    {
        _context.Printers.Add(printer);
        // Saving first gives the printer its generated PrinterId, which the scheduler and the
        // Location URL of the 201 response both use.
        await _context.SaveChangesAsync();
        switch (printer.PrinterType)
        {
            case PrinterType.Klipper:
                _klipperScheduler.ResetOrCreatePrinter(printer);
                break;
                case PrinterType.Bambu:
                    _bambuScheduler.Restart();
                    break;
        }
        return CreatedAtAction("GetPrinter", new { id = printer.PrinterId }, printer);
    }
    
    [Route("/api/printer/free")]
    [HttpPost]
    public async Task<ActionResult<Printer>> SetPrinterFree(Printer printer)
    {
        if (printer == null) return BadRequest();
        // The type is taken from the stored row rather than from the request. The row is read
        // without tracking because it is only inspected. The object passed on is still the one
        // from the request.
        var dbprinter = _context.Printers.Where(x => x.PrinterId == printer.PrinterId).AsNoTracking().FirstOrDefault();
        if (dbprinter == null) return NotFound();
        switch (dbprinter.PrinterType)
        {
            case PrinterType.Klipper:
                _klipperScheduler.SendFileAndStartAsync(printer);
                break;
            case PrinterType.Bambu:
                await _mqtt.SetPrinterFree(printer);
                break;
        }

        return Ok();
    }
    
    [Route("/api/printer/setprintjob")]
    [HttpPost]
    public async Task<ActionResult<Printer>> SetPrinterPrintJob(PrinterPrintJob printerPrintJob)
    {
        var printer = await _context.Printers.Where(x=>x.PrinterId==printerPrintJob.PrinterId).FirstOrDefaultAsync();
        // An unknown printer yields 400 here, not 404.
        if (printer == null) return BadRequest();
        // The printer is tracked, so SaveChangesAsync writes only this changed column.
        printer.CurrentPrintJobId = printerPrintJob.PrintJobId;
        await _context.SaveChangesAsync();
        return Ok();
    }

    // DELETE: api/Printers/5
    [HttpDelete("{id}")]
    public async Task<IActionResult> DeletePrinter(int id)
    {
        var printer = await _context.Printers.FindAsync(id);
        if (printer == null)
        {
            return NotFound();
        }
      // Soft delete: the row stays in the table and only its Delete flag is set before the
      // scheduler is told.
      printer.Delete = IsDeleted.YES;
      await _context.SaveChangesAsync();
      switch (printer.PrinterType)
      {
          case PrinterType.Klipper:
              _klipperScheduler.StopPrinter(printer);
              break;
              case PrinterType.Bambu:
                  _bambuScheduler.Restart();
                  break;
      }
      
        return NoContent();
    }

    /// <summary>
    /// Used only to tell a missing row apart from a real concurrency conflict during updates.
    /// </summary>
    private bool PrinterExists(int id)
    {
        return _context.Printers.Any(e => e.PrinterId == id);
    }
}
