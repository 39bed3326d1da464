/*
 * Moves the single focus flag among file groups to the requested group, then returns every printer
 * group with its job files narrowed to that group. The flag changes are saved before the query
 * runs, so the read sees them.
 */
using Entity;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Model;

namespace LocalBackend.Controllers.Custom {

    [Route("api/Custom")]
    [ApiController]
    public class CustomController : ControllerBase {

        private readonly DataContext _context;

        public CustomController(DataContext context) {
            _context = context;
        }

        /// <summary>
        /// The leading slash makes this route absolute, so the controller's api/Custom prefix does
        /// not apply.
        /// </summary>
        [Route("/api/shared/printergroup/{fileGroupId}")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<PrinterGroup>>> GetPrinterGroups(int fileGroupId) {
            if (_context.PrinterGroups == null) {
                return NotFound();
            }

            var focusedGroups = await _context.FileGroups
                .Where(x => x.Focus == 1)
                .ToListAsync();
            foreach (var item in focusedGroups) {
                item.Focus = 0;
            }
            await _context.SaveChangesAsync();
            var fileGroup = await _context.FileGroups
                .Where(x => x.FileGroupId == fileGroupId)
                .FirstOrDefaultAsync();
            // If no file group has this id, the null dereference is caught, which leaves no group
            // focused; the printer groups are still returned.
            try {
                fileGroup!.Focus = 1;
            } catch (Exception) {
            }

            await _context.SaveChangesAsync();
            return await _context.PrinterGroups
                .Include(x => x.JobFiles
                    .Where(y => y.FileGroupId == fileGroupId)
                )
                .ToListAsync();
        }
    }
}
