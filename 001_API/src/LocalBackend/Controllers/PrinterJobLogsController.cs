/*
 * Serves read-only HTTP endpoints over print job log records in the injected DataContext: a short
 * list of the most recent logs with their filament spool and its type, a single log by key, and
 * the newest log for one printer. Each action queries the context directly and answers a missing
 * record with 404.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Entity;
using Model;

namespace LocalBackend.Controllers
{
    [Route("api/printjoblogs")]
    [ApiController]
    public class PrinterJobLogsController : ControllerBase
    {
        private readonly DataContext _context;

        public PrinterJobLogsController(DataContext context)
        {
            _context = context;
        }

        // GET: api/printjoblogs
        [HttpGet]
        public async Task<ActionResult<IEnumerable<PrintJobLog>>> GetPrintJobLogs()
        {
            // Sorting newest first before Take(10) means that with 25 stored logs the response
            // holds only the 10 latest. The Include/ThenInclude chain loads each log's spool and
            // that spool's filament type into the same result.
            var logs = await _context.PrintJobLogs.Include(x => x.FilamentSpool).ThenInclude(x => x.FilamentType)
                 .OrderByDescending(x => x.Created)
                 .Take(10)
                 .ToListAsync();
            return logs;
        }
        [HttpGet("{id}")]
        public async Task<ActionResult<PrintJobLog>> GetPrintJobLog(int id)
        {
            if (_context.PrintJobLogs == null)
            {
                return NotFound();
            }

            // FindAsync looks up by primary key. Unlike the list action, no Include is applied
            // here, so this query does not load the spool.
            var printJobLog = await _context.PrintJobLogs.FindAsync(id);

            if (printJobLog == null)
            {
                return NotFound();
            }

            return printJobLog;
        }


        // GET: api/printjoblogs/lastbyprinter/{printerid}
        [HttpGet("lastbyprinter/{printerId}")]
        public async Task<ActionResult<PrintJobLog>> LastPrintJobLog(int printerId)
        {
            try
            {
                if (_context.PrintJobLogs == null)
                {
                    return NotFound();
                }
                // Filtering to one printer and sorting by Created descending makes
                // FirstOrDefaultAsync yield that printer's most recent log, or null when it has
                // none.
                var printJobLog = await _context.PrintJobLogs
                    .Where(x => x.PrinterId == printerId)
                    .OrderByDescending(x => x.Created).FirstOrDefaultAsync();

                if (printJobLog == null)
                {
                    return NotFound();
                }
                return printJobLog;
            }
            catch (Exception)
            {
                // Any exception from the query gets the same 404 as a printer with no logs, so
                // callers see no difference between the two.
                return NotFound();
            }


        }
    }
}
