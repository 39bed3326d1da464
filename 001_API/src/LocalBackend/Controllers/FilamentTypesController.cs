/*
 * Exposes filament types over REST with actions to list them sorted by manufacturer, fetch one by
 * key, replace, create and soft-delete. Each action goes straight through the injected
 * DataContext. Deleting only sets the Delete flag to IsDeleted.YES, so the row stays in the table.
 */
using Microsoft.AspNetCore.Mvc;
using Entity;
using Model;
using Microsoft.EntityFrameworkCore;

namespace LocalBackend.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class FilamentTypesController : ControllerBase
    {
        /// <summary>
        /// Supplied through the constructor; every action reads and saves through this one context.
        /// </summary>
        private readonly DataContext _context;


        public FilamentTypesController(DataContext context)
        {
            _context = context;
        }


        [HttpGet]
        public async Task<ActionResult<IEnumerable<FilamentType>>> GetFilamentTypes()
        {
            return await _context.FilamentTypes.OrderBy(x => x.Manufacturer).ToListAsync();
        }


        [HttpGet("{id}")]
        public async Task<ActionResult<FilamentType>> GetFilamentType(int id)
        {
            // FindAsync checks entities the context already tracks before it queries by primary
            // key.
            FilamentType? filamentType = await _context.FilamentTypes.FindAsync(id);

            if (filamentType == null)
            {
                return NotFound();
            }

            return filamentType;
        }


        [HttpPut("{id}")]
        public async Task<IActionResult> PutFilamentType(int id, FilamentType filamentType)
        {
            // The route key must match the body's key, so id 3 with FilamentTypeId 4 returns 400
            // without touching the database.
            if (id != filamentType.FilamentTypeId)
            {
                return BadRequest();
            }

            // Marking the detached body as Modified makes SaveChanges write every column, so a
            // property left out of the body is stored as its default.
            _context.Entry(filamentType).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency failure means no row was updated: a missing key becomes 404, and
                // any other conflict is rethrown.
                if (!FilamentTypeExists(id))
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


        [HttpPost]
        public async Task<ActionResult<FilamentType>> PostFilamentType(FilamentType filamentType)
        {
            _context.FilamentTypes.Add(filamentType);
            await _context.SaveChangesAsync();

            // SaveChanges has filled in the generated FilamentTypeId, so the 201 Location header
            // points at GetFilamentType for the new row.
            return CreatedAtAction("GetFilamentType", new { id = filamentType.FilamentTypeId }, filamentType);
        }


        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteFilamentType(int id)
        {
            FilamentType? filamentType = await _context.FilamentTypes.FindAsync(id);
            if (filamentType == null)
            {
                return NotFound();
            }

            // Soft delete: the row stays and only its flag changes.
            filamentType.Delete = IsDeleted.YES;
            await _context.SaveChangesAsync();

            return NoContent();
        } 


        private bool FilamentTypeExists(int id)
        {
            return _context.FilamentTypes.Any(e => e.FilamentTypeId == id);
        }
    }
}
