/*
 * An ASP.NET Core controller that serves filament spools from the Entity Framework context: reads,
 * create, full update, a soft delete, and a booking endpoint that moves a spool between a scale, a
 * store position and a printer. Reads eager-load the spool's filament type and, except in the list
 * endpoint, its store position and store. After an update, the spool's data is pushed to its scale
 * over MQTT. Booking first detaches the spool from every current holder and then attaches it to
 * the targets named in the request, notifying the Klipper scheduler whenever a printer's spool
 * changes.
 */
using Entity;
using LocalBackend.Booking;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Model;

namespace LocalBackend.Controllers;

[Route("api/filamentSpools")]
[ApiController]
public class FilamentSpoolsController : ControllerBase
{
    private readonly DataContext _context;
    private readonly KlipperScheduler _klipperScheduler;
    private readonly Connection.MQTT _mqtt;

    public FilamentSpoolsController(DataContext context, KlipperScheduler klipperScheduler,
        Connection.MQTT mqtt)
    {
        _context = context;
        _klipperScheduler = klipperScheduler;
        _mqtt = mqtt;
    }

    // GET: api/FilamentSpools
    [HttpGet]
    public async Task<ActionResult<IEnumerable<FilamentSpool>>> GetFilamentSpools(string? nfc)
    {
        // All spools are loaded with their includes and ordered by manufacturer. The nfc filter
        // then runs in memory, so a null nfc returns every spool and a match keeps the same order.
        var q = await _context.FilamentSpools.Include(x => x.FilamentType)
            .Include(x => x.FilamentStorePosition).ThenInclude(x => x.FilamentStore).OrderBy(x => x.FilamentType.Manufacturer).ToListAsync();

        if (nfc != null)
        {
            return q.Where(x => x.Nfc == nfc).ToList();
        }

        return q;
    }

    [Route("/api/filamentspools/list")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<FilamentSpool>>> GetFilamentSpoolsList()
    {
        // Lighter variant of the list that includes only the filament type, not the store position
        // or store.
        return await _context.FilamentSpools.Include(x => x.FilamentType).OrderBy(x => x.FilamentType.Manufacturer).ToListAsync();
    }

    // GET: api/FilamentSpools/5
    [HttpGet("{id}")]
    public async Task<ActionResult<FilamentSpool>> GetFilamentSpool(int id)
    {
        var filamentSpool = await _context.FilamentSpools.Include(x => x.FilamentType)
            .Include(x => x.FilamentStorePosition).ThenInclude(x => x.FilamentStore)
            .FirstOrDefaultAsync(x => x.FilamentSpoolId == id);

        if (filamentSpool == null)
        {
            return NotFound();
        }

        return filamentSpool;
    }

    // PUT: api/FilamentSpools/5
    [HttpPut("{id}")]
    public async Task<IActionResult> PutFilamentSpool(int id, FilamentSpool filamentSpool)
    {
        // The route id must equal the body id. On a mismatch the method returns 400 before
        // touching the database.
        if (id != filamentSpool.FilamentSpoolId)
        {
            return BadRequest();
        }

        // Marks the detached body entity as modified, so every scalar column is written from the
        // request, including fields the client left unset.
        _context.Entry(filamentSpool).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // A concurrency failure on a row that no longer exists maps to 404. Any other
            // concurrency failure is rethrown.
            if (!FilamentSpoolExists(id))
            {
                return NotFound();
            }
            else
            {
                throw;
            }
        }

        // Only after the save succeeds is the scale reloaded without tracking, together with the
        // spool it holds and that spool's type. Identifier must parse as an integer and
        // WeightOffset must have a value, since both are converted unchecked.
        if (filamentSpool.FilamentScaleId != null)
        {
            var fs = _context.FilamentScales.Include(x => x.FilamentSpool)
                .ThenInclude(x => x.FilamentType).Where(x => x.FilamentScaleId == filamentSpool.FilamentScaleId)
                .AsNoTracking().FirstOrDefault();

            if (fs?.FilamentSpool != null)
                _mqtt.SendSpoolToScale(fs.Description, int.Parse(filamentSpool.Identifier),
                    filamentSpool.WeightOffset.Value, fs.FilamentSpool.FilamentType?.Color,
                    fs.FilamentSpool.FilamentType?.Manufacturer, fs.FilamentSpool.FilamentType?.Description,
                    fs.FilamentSpoolId.Value);
        }

        return NoContent();
    }

    // POST: api/FilamentSpools
    [HttpPost]
    public async Task<ActionResult<FilamentSpool>> PostFilamentSpool(FilamentSpool filamentSpool)
    {
        _context.FilamentSpools.Add(filamentSpool);
        await _context.SaveChangesAsync();

        // Returns 201 with a location built from GetFilamentSpool and the id assigned by
        // SaveChangesAsync.
        return CreatedAtAction("GetFilamentSpool", new { id = filamentSpool.FilamentSpoolId }, filamentSpool);
    }

    [Route("/api/filamentspool/booking")]
    [HttpPost]
    public async Task<ActionResult<FilamentSpool>> PostFilamentSpoolBooking(
        Model.Helper.FilamentBooking filamentBooking)
    {
        await SpoolBookingFunc.FilamentSpoolBooking(filamentBooking, _klipperScheduler);

        // Detach phase: every scale that references the spool drops its navigation link.
        var scales = await _context.FilamentScales.Where(x => x.FilamentSpoolId == filamentBooking.FilamentSpool.FilamentSpoolId).ToListAsync();
        foreach (var scale in scales)
        {
            scale.FilamentSpool = null;
        }

        var filamentSpool = await _context.FilamentSpools
            .FirstOrDefaultAsync(x => x.FilamentSpoolId == filamentBooking.FilamentSpool.FilamentSpoolId);

        if (filamentSpool == null)
        {
            return NotFound();
        }

        filamentSpool.FilamentScaleId = null;

        List<FilamentStorePosition> positions =
            await _context.FilamentStorePositions.Where(x => x.FilamentSpools.Contains(filamentSpool)).ToListAsync();
        foreach (var position in positions)
        {
            position.FilamentSpools.Remove(filamentSpool);
        }

        var fs = await _context.FilamentScales.FirstOrDefaultAsync(x =>
            x.FilamentSpoolId == filamentBooking.FilamentSpool.FilamentSpoolId);
        if (fs != null)
        {
            fs.FilamentSpool.Length = filamentBooking.FilamentSpool.Length;
            fs.FilamentSpool = null;
        }
        
        var prints = await _context.Printers.Where(x => x.FilamentSpoolId == filamentBooking.FilamentSpool.FilamentSpoolId).ToListAsync();
        // Each printer holding the spool is saved without it before FilamentChange, so the
        // scheduler sees the cleared printer.
        foreach (var printer in prints)
        {
            printer.FilamentSpoolId = null;
            await _context.SaveChangesAsync();
            _klipperScheduler.FilamentChange(printer);
        }

        filamentSpool.PrinterId = null;
        filamentSpool.FilamentStorePositionId = null;
        // Persists the fully detached state before any new links are made.
        await _context.SaveChangesAsync();

        // A target id above zero selects that target, and zero or less leaves the spool off that
        // kind of holder. The scale lookup result is used unchecked, so the id must exist.
        if (filamentBooking.FilamentScale.FilamentScaleId > 0)
        {
            var scale =
                await _context.FilamentScales.FirstOrDefaultAsync(x =>
                    x.FilamentScaleId == filamentBooking.FilamentScale.FilamentScaleId);

            scale.FilamentSpoolId = filamentBooking.FilamentSpool.FilamentSpoolId;
            filamentSpool.FilamentScaleId = scale.FilamentScaleId;
        }

        if (filamentBooking.FilamentStorePosition.FilamentStorePositionId > 0)
        {
            var fsp = await _context.FilamentStorePositions.FirstOrDefaultAsync(x =>
                x.FilamentStorePositionId == filamentBooking.FilamentStorePosition.FilamentStorePositionId);

            // The store position link is made through the position's spool collection, not through
            // a key on the spool.
            fsp.FilamentSpools.Add(filamentSpool);
        }

        if (filamentBooking.Printer.PrinterId > 0)
        {
            var printer = await _context.Printers.FirstOrDefaultAsync(x =>
                x.PrinterId == filamentBooking.Printer.PrinterId);

            // Both sides of the printer link are set and saved before FilamentChange, so the
            // scheduler sees the new spool.
            printer.FilamentSpoolId = filamentBooking.FilamentSpool.FilamentSpoolId;
            filamentSpool.PrinterId = printer.PrinterId;
            await _context.SaveChangesAsync();
            _klipperScheduler.FilamentChange(printer);
        }

        // Persists the scale and store position links set above.
        await _context.SaveChangesAsync();

        return Ok();
    }

    // DELETE: api/FilamentSpools/5
    [HttpDelete("{id}")]
    public async Task<IActionResult> DeleteFilamentSpool(int id)
    {
        var filamentSpool = await _context.FilamentSpools.FindAsync(id);
        if (filamentSpool == null)
        {
            return NotFound();
        }

        // Soft delete: only the flag is set and the row remains. The GET queries here do not
        // filter on this flag.
        filamentSpool.Delete = IsDeleted.YES;
        await _context.SaveChangesAsync();

        return NoContent();
    }

    private bool FilamentSpoolExists(int id)
    {
        // Used by PutFilamentSpool to tell a missing row apart from a real concurrency conflict.
        return _context.FilamentSpools.Any(e => e.FilamentSpoolId == id);
    }
}
