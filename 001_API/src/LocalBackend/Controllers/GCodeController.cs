/*
 * Returns the text of a G-code file under data/files in the application base directory, wrapped in
 * a Gcode object. It answers 404 when the name resolves outside that folder or names no file.
 */
using Microsoft.AspNetCore.Mvc;
using Entity;
using Model.Helper;

namespace LocalBackend.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class GCodeController : ControllerBase
    {
        private readonly DataContext _context;


        public GCodeController(DataContext context)
        {
            _context = context;
        }

        [HttpPost]
        public async Task<ActionResult<Gcode>> GetGCode(string name)
        {
            Gcode gcode = new Gcode();
            string baseDirectory = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "/data/files/");
            // GetFullPath collapses '..', so the prefix check confines reads to baseDirectory;
            // '../x.gcode' resolves outside and yields 404.
            string path = Path.GetFullPath(Path.Combine(baseDirectory, name ?? string.Empty));

            if (!path.StartsWith(baseDirectory, StringComparison.Ordinal))
            {
                return NotFound();
            }

            if (System.IO.File.Exists(path))
            {
                using (StreamReader r = new StreamReader(path))
                {
                    gcode.Code = r.ReadToEnd();
                }
            }
            else
            {
                return NotFound();
            }

            return gcode;
        }
    }
}
