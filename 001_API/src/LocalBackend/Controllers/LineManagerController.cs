/*
 * Exposes create, read, update and delete endpoints for LineManager rows. Listing first tops the
 * table up to ten rows, then returns each row with its printers and their cameras. The other
 * endpoints read, replace, create and hard-delete single rows by id.
 */
using Entity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Model;

namespace LocalBackend.Controllers
{
    [Route("api/linemanager")]
    [ApiController]
    public class LineManagersController : ControllerBase
    {
        private readonly DataContext _context;
        public LineManagersController(DataContext context)
        {
            _context = context;
        }
        // GET: api/linemanagers
        [Route("/api/linemanagers")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<LineManager>>> GetLineManagers()
        {
            // If fewer than ten rows exist, blank ones are added until there are ten. With 7 rows,
            // i runs from 7 to 9 and three rows are inserted. Ten or more rows are left as they
            // are.
            int count = await _context.LineManagers.CountAsync();
            if (count < 10)
            {
                for (int i = count; i < 10; i++)
                {
                    _context.LineManagers.Add(new LineManager());
                }
                await _context.SaveChangesAsync();
            }
            var result = await _context.LineManagers
                .Include(x => x.Printers)
                .ThenInclude(x => x.Cam)
                .ToListAsync();
            return result;
        }

        [HttpGet("{id}")]
        public async Task<ActionResult<LineManager>> GetLineManager(int id)
        {
            // FindAsync does not load Printers, unlike the list endpoint.
            var lineManager = await _context.LineManagers.FindAsync(id);

            if (lineManager == null)
            {
                return NotFound();
            }

            return lineManager;
        }

        [HttpPut("{id}")]
        public async Task<IActionResult> PutLineManager(int id, LineManager lineManager)
        {
            // The route id and the body's LineManagerId must match, otherwise 400 is returned.
            if (id != lineManager.LineManagerId)
            {
                return BadRequest();
            }

            // Marking the whole entity Modified writes every column from the request body.
            _context.Entry(lineManager).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency failure becomes 404 when the row no longer exists. Otherwise the
                // exception propagates.
                if (!LineManagerExists(id))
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
        public async Task<ActionResult<LineManager>> PostLineManager(LineManager lineManager)
        {
            _context.LineManagers.Add(lineManager);
            await _context.SaveChangesAsync();

            // Answers 201 with a location pointing at GetLineManager for the newly assigned id.
            return CreatedAtAction("GetLineManager", new { id = lineManager.LineManagerId }, lineManager);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteLineManager(int id)
        {
            var lineManager = await _context.LineManagers.FindAsync(id);
            if (lineManager == null)
            {
                return NotFound();
            }

            // Unlike job files, line managers are removed from the table outright.
            _context.LineManagers.Remove(lineManager);
            await _context.SaveChangesAsync();

            return NoContent();
        }

        private bool LineManagerExists(int id)
        {
            return _context.LineManagers.Any(e => e.LineManagerId == id);
        }
    }
}
