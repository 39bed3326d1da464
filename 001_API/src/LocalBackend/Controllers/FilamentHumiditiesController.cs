/*
 * Reads and deletes humidity readings grouped by their Identifier string under
 * api/filamenthumiditys. Both actions select every matching row; delete removes them all with a
 * single save.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Entity;
using Microsoft.EntityFrameworkCore;
using Model;
using System;

namespace LocalBackend.Controllers
{
    [Route("api/filamenthumiditys")]
    [ApiController]
    public class FilamentHumiditiesController : ControllerBase
    {
        private readonly DataContext _context;

        public FilamentHumiditiesController(DataContext dataContext)
        {
            _context = dataContext;
        }

        // GET: api/filamenthumiditys
        [HttpGet]
        public async Task<ActionResult<System.Collections.Generic.List<FilamentHumidity>>> GetFilamentHumidities(string id)
        {
            // The GET route has no id segment, so id is bound from the query string, as in
            // ?id=abc. If no reading matches, an empty list is returned.
            var data = await _context.FilamentHumiditys.Where(x => x.Identifier == id).ToListAsync();


            return data;
        }
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteData(string id)
        {
            var data = await _context.FilamentHumiditys.Where(x => x.Identifier == id).ToListAsync();

            // Each matching reading is marked for removal and all are committed together. The
            // result is 204 even when no reading matched.
            foreach (var item in data)
            {
                _context.Remove(item);
            }
            await _context.SaveChangesAsync();


            return NoContent();
        }
    }
}
