/*
 * Serves api/filamentscales: listing, fetching, creating, updating and deleting scale records in
 * DataContext. It also has a history endpoint that reads buffered measurements from the in-memory
 * DataCenter.Scale store instead of the database. The list query eager-loads each scale's spool
 * and that spool's type, while the single fetch does not. Deletion unlinks the scale from spools
 * and from the printers' scale slots, then flags the scale as deleted rather than removing its
 * row, and commits everything in one save. Update marks the whole entity modified and uses
 * FilamentScaleExists to choose between 404 and rethrowing.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Entity;
using Microsoft.EntityFrameworkCore;
using Model.Helper;
using LocalBackend.Data;

namespace LocalBackend.Controllers
{
    [Route("api/filamentscales")]
    [ApiController]
    public class FilamentScalesController : ControllerBase
    {
        private readonly DataContext _context;

        public FilamentScalesController(DataContext context)
        {
            _context = context;
        }

        // GET: api/FilamentScales
        [Route("/api/filamentscales")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<Model.FilamentScale>>> GetFilamentScales()
        {
            if (_context.FilamentScales == null)
            {
                return NotFound();
            }

            // Include and ThenInclude load each scale's FilamentSpool and that spool's
            // FilamentType in the same query.
            return await _context.FilamentScales.Include(x=>x.FilamentSpool).ThenInclude(x=>x.FilamentType).ToListAsync();
        }

        // GET: api/FilamentScales/5
        [HttpGet("{id}")]
        public async Task<ActionResult<Model.FilamentScale>> GetFilamentScale(int id)
        {
            if (_context.FilamentScales == null)
            {
                return NotFound();
            }
            // FindAsync applies no Include, so this response carries no eager-loaded spool, unlike
            // the list endpoint.
            var filamentScale = await _context.FilamentScales.FindAsync(id);

            if (filamentScale == null)
            {
                return NotFound();
            }

            return filamentScale;
        }
        [Route("/api/filamentscales/history/{name}")]
        [HttpGet]
        public async Task<ActionResult<List<ScaleDataPuffer>>> GetFilamentScaleHistory(string name)
        {
            // History is looked up by name in the in-memory DataCenter.Scale store, not in the
            // database. An unknown name yields an empty list instead of 404.
            DataCenter.Scale.TryGetValue(name, out var item);
            if(item == null)
                return new List<ScaleDataPuffer>();
            return item;
        }
        // PUT: api/FilamentScales/5
        // To protect from overposting attacks, see https://go.microsoft.com/fwlink/?linkid=2123754
        [HttpPut("{id}")]
        public async Task<IActionResult> PutFilamentScale(int id, Model.FilamentScale filamentScale)
        {
            // The route id must equal FilamentScaleId, otherwise 400 is returned. The whole entity
            // is then written, and FilamentScaleExists separates a vanished row (404) from any
            // other concurrency failure (rethrown).
            if (id != filamentScale.FilamentScaleId)
            {
                return BadRequest();
            }

            _context.Entry(filamentScale).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                if (!FilamentScaleExists(id))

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

        // POST: api/FilamentScales
        // To protect from overposting attacks, see https://go.microsoft.com/fwlink/?linkid=2123754
        [HttpPost]
        public async Task<ActionResult<Model.FilamentScale>> PostFilamentScale(Model.FilamentScale filamentScale)
        {
            if (_context.FilamentScales == null)
            {
                return Problem("Entity set 'DataContext.FilamentScales'  is null.");
            }
            _context.FilamentScales.Add(filamentScale);
            await _context.SaveChangesAsync();

            // Answers 201 with a location pointing at GetFilamentScale. The id is read after
            // SaveChangesAsync, so a key assigned on save is included.
            return CreatedAtAction("GetFilamentScale", new { id = filamentScale.FilamentScaleId }, filamentScale);
        }

        // DELETE: api/FilamentScales/5
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteFilamentScale(int id)
        {
            if (_context.FilamentScales == null)
            {
                return NotFound();
            }

            var filamentScale = await _context.FilamentScales.Where(x=>x.FilamentScaleId == id).Include(x=>x.FilamentSpool).FirstOrDefaultAsync();
            if (filamentScale == null)
            {
                return NotFound();
            }

            // IgnoreQueryFilters makes spools hidden by any global query filter on this set get
            // unlinked as well. Both the foreign key and the navigation are nulled so the tracked
            // graph agrees with the key.
            var fscale = await _context.FilamentSpools.IgnoreQueryFilters().Where(x=>x.FilamentScaleId == id).ToListAsync();

            foreach (var item in fscale)
            {
                item.FilamentScaleId = null;
                item.FilamentScale = null;
            }

            // A printer has four scale slots: FilamentScale and FilamentScale1 through
            // FilamentScale3. Each slot is checked in turn, and the first printer found using this
            // scale in that slot has that slot's id and navigation cleared.
            var pr = await _context.Printers.Where(x=>x.FilamentScaleId == id).FirstOrDefaultAsync();
            if (pr != null)
            {
                pr.FilamentScaleId = null;
                pr.FilamentScale = null;
            }
            pr = await _context.Printers.Where(x=>x.FilamentScale1Id == id).FirstOrDefaultAsync();
            if (pr != null)
            {
                pr.FilamentScale1Id = null;
                pr.FilamentScale1 = null;
            }
            pr = await _context.Printers.Where(x=>x.FilamentScale2Id == id).FirstOrDefaultAsync();
            if (pr != null)
            {
                pr.FilamentScale2Id = null;
                pr.FilamentScale2 = null;
            }
            pr = await _context.Printers.Where(x=>x.FilamentScale3Id == id).FirstOrDefaultAsync();
            if (pr != null)
            {
                pr.FilamentScale3Id = null;
                pr.FilamentScale3 = null;
            }

            // The scale is flagged with IsDeleted.YES instead of being removed. This single save
            // commits the spool and printer unlinking together with the flag.
            filamentScale.Delete = Model.IsDeleted.YES;
            await _context.SaveChangesAsync();

            return NoContent();
        }

        private bool FilamentScaleExists(int id)
        {
            // Evaluates to false when FilamentScales is null, through the null-conditional and
            // GetValueOrDefault.
            return (_context.FilamentScales?.Any(e => e.FilamentScaleId == id)).GetValueOrDefault();
        }
    }
}
