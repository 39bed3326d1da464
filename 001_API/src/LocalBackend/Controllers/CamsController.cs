/*
 * Exposes create, read, update and delete endpoints under api/cams for camera records stored
 * through the injected DataContext. Reads go straight to the Cams set. Create reuses an existing
 * record with the same Path, and delete first detaches the cam from any printer that references
 * it. Update replaces the whole entity and turns a concurrency failure into 404 only when
 * CamExists reports the row is gone.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Entity;
using Microsoft.EntityFrameworkCore;
using Model;

namespace LocalBackend.Controllers
{
    [Route("api/cams")]
    [ApiController]
    public class CamsController : ControllerBase
    {
        private readonly DataContext _context;

        public CamsController(DataContext context)
        {
            _context = context;
        }

        // GET: api/Cams
        [HttpGet]
        public async Task<ActionResult<IEnumerable<Model.Cam>>> GetCams()
        {
            // A null Cams set is reported as 404 rather than as a server error.
            if (_context.Cams == null)
            {
                return NotFound();
            }

            return await _context.Cams.ToListAsync();
        }

        // GET: api/Cams/5
        [HttpGet("{id}")]
        public async Task<ActionResult<Model.Cam>> GetCam(int id)
        {
            if (_context.Cams == null)
            {
                return NotFound();
            }
            var cam = await _context.Cams.FindAsync(id);

            if (cam == null)
            {
                return NotFound();
            }

            return cam;
        }

        // PUT: api/Cams/5
        // To protect from overposting attacks, see https://go.microsoft.com/fwlink/?linkid=2123754
        [HttpPut("{id}")]
        public async Task<IActionResult> PutCam(int id, Model.Cam cam)
        {
            // The route id must match the body's key. For example, PUT api/cams/5 with CamId 6 is
            // answered with 400 before anything is touched.
            if (id != cam.CamId)
            {
                return BadRequest();
            }

            // Marking the entity Modified makes every mapped column be written from the request
            // body, so fields left out of the body are overwritten with their default values.
            _context.Entry(cam).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency failure caused by a row that no longer exists becomes 404. Any
                // other cause is rethrown unchanged.
                if (!CamExists(id))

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

        // POST: api/Cams
        // To protect from overposting attacks, see https://go.microsoft.com/fwlink/?linkid=2123754
        [HttpPost]
        public async Task<ActionResult<Model.Cam>> PostCam(Model.Cam cam)
        {
            // Cams are deduplicated by Path. Posting the same Path twice stores one row, and the
            // second call returns the first row with its existing CamId.
            var rs = _context.Cams.Where(x => x.Path == cam.Path).FirstOrDefault();
            if(rs == null){
                _context.Cams.Add(cam);
                await _context.SaveChangesAsync();

                return cam;
            }
            return rs;
        }

        // DELETE: api/Cams/5
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteCam(int id)
        {
            if (_context.Cams == null)
            {
                return NotFound();
            }
            var cam = await _context.Cams.FindAsync(id);
            if (cam == null)
            {
                return NotFound();
            }

            // Printers that point at this cam have their CamId set to null and saved first, so no
            // printer still references the cam when its row is removed.
            var toUpdates = await _context.Printers.Where(x => x.CamId == id).ToListAsync();
            
            toUpdates.ForEach(x=>x.CamId = null);
            await _context.SaveChangesAsync();

            _context.Cams.Remove(cam);
            await _context.SaveChangesAsync();

            // The response body holds the removed cam.
            return Ok(cam);
        }

        private bool CamExists(int id)
        {
            // The null-conditional yields null when Cams is null, and GetValueOrDefault turns that
            // into false.
            return (_context.Cams?.Any(e => e.CamId == id)).GetValueOrDefault();
        }
    }
}
