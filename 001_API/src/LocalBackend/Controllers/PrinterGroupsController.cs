/*
 * Exposes create, read, update and delete endpoints for printer groups over HTTP, reading and
 * writing through the injected DataContext. The list endpoint eagerly loads each group's printers
 * with their camera, power, spool and scale data. The single-item endpoint looks up the group by
 * key without that Include chain. Updates overwrite the whole entity, and deletion only sets a
 * flag on the row. PrinterGroupExists is used to tell a vanished record apart from a genuine
 * concurrency conflict after a failed update.
 */
using Entity;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Model;

namespace LocalBackend.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class PrinterGroupsController : ControllerBase
    {
        private readonly DataContext _context;

        public PrinterGroupsController(DataContext context)
        {
            _context = context;
        }

        // GET: api/PrinterGroups
        [HttpGet]
        public async Task<ActionResult<IEnumerable<PrinterGroup>>> GetPrinterGroups()
        {
            if (_context.PrinterGroups == null)
                return NotFound();

            // Each Include/ThenInclude path loads one branch of related data for every printer in
            // the same query. The scale branch also reaches its spool and that spool's filament
            // type.
            var printerGroups = await _context.PrinterGroups
                .Include(x => x.Printers).ThenInclude(x => x.Cam)
                .Include(x => x.Printers).ThenInclude(x => x.Power)
                .Include(x => x.Printers).ThenInclude(x => x.FilamentSpool).ThenInclude(x => x.FilamentType)
                .Include(x => x.Printers).ThenInclude(x => x.FilamentScale).ThenInclude(x => x.FilamentSpool).ThenInclude(x => x.FilamentType)
                .Include(x => x.Printers).ThenInclude(x => x.Cam)
                .ToListAsync();

            return printerGroups;
        }

        // GET: api/PrinterGroups/5
        [HttpGet("{id}")]
        public async Task<ActionResult<PrinterGroup>> GetPrinterGroup(int id)
        {
            if (_context.PrinterGroups == null)
            {
                return NotFound();
            }
            // FindAsync looks up by primary key and can return an instance the context already
            // tracks without querying the database.
            var printerGroup = await _context.PrinterGroups.FindAsync(id);

            if (printerGroup == null)
            {
                return NotFound();
            }

            return printerGroup;
        }

        // PUT: api/PrinterGroups/5
        // To protect from overposting attacks, see https://go.microsoft.com/fwlink/?linkid=2123754
        [HttpPut("{id}")]
        public async Task<IActionResult> PutPrinterGroup(int id, PrinterGroup printerGroup)
        {
            // The route id and the body's key must match, otherwise the request is rejected with
            // 400 before the database is touched.
            if (id != printerGroup.PrinterGroupId)
            {
                return BadRequest();
            }

            // Marking the entity Modified makes SaveChanges write every mapped column of this one
            // entity. Any property omitted from the request body is therefore stored with its
            // default value.
            _context.Entry(printerGroup).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency failure on a row that no longer exists is reported as 404, and any
                // other failure is rethrown.
                if (!PrinterGroupExists(id))
                {
                    return NotFound();
                }
                else
                {
                    throw;
                }
            }

            return NoContent();
        }

        // POST: api/PrinterGroups
        // To protect from overposting attacks, see https://go.microsoft.com/fwlink/?linkid=2123754
        [HttpPost]
        public async Task<ActionResult<PrinterGroup>> PostPrinterGroup(PrinterGroup printerGroup)
        {
            if (_context.PrinterGroups == null)
            {
                return Problem("Entity set 'DataContext.PrinterGroups'  is null.");
            }
            _context.PrinterGroups.Add(printerGroup);
            await _context.SaveChangesAsync();

            // The key is generated by SaveChanges. The 201 response's Location then points at
            // GetPrinterGroup, for example api/PrinterGroups/7 for new key 7.
            return CreatedAtAction("GetPrinterGroup", new { id = printerGroup.PrinterGroupId }, printerGroup);
        }

        // DELETE: api/PrinterGroups/5
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeletePrinterGroup(int id)
        {
            if (_context.PrinterGroups == null)
                return NotFound();

            var printerGroup = await _context.PrinterGroups.FindAsync(id);
            if (printerGroup == null)
                return NotFound();

            // The row stays in the table. The change is saved because FindAsync returned an entity
            // the context tracks.
            printerGroup.Delete = IsDeleted.YES;

            await _context.SaveChangesAsync();

            return NoContent();
        }

        private bool PrinterGroupExists(int id)
        {
            // The null-conditional yields null when the set is null, and GetValueOrDefault turns
            // that into false.
            return (_context.PrinterGroups?.Any(e => e.PrinterGroupId == id)).GetValueOrDefault();
        }
    }
}
