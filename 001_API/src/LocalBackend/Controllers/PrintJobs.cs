/*
 * Serves print jobs over HTTP, reading and writing them through the EF Core DataContext passed
 * into the constructor. The list endpoint builds a nested projection of each job with its job-file
 * links, file thumbnails, printer-group printers and file-group name, and can filter on the
 * finished state. The other endpoints read, replace, create and delete a single job by id, and one
 * of them updates only the finished flag.
 */
using Entity;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Model;

namespace LocalBackend.Controllers
{
    [Route("api/printjob")]
    [ApiController]
    public class PrintJobsController : ControllerBase
    {
        private readonly DataContext _context;

        public PrintJobsController(DataContext context)
        {
            _context = context;
        }

        [Route("/api/printjobs")]
        // GET: api/PrintJobs
        [HttpGet]
        public async Task<ActionResult<IEnumerable<object>>> GetPrintJobs(IsFinished? finished)
        {
            // The finished filter tests each link's parent job (y.PrintJob.IsFinished), not the
            // link itself. If a job's flag differs from the requested value, all of its links are
            // filtered out, and the outer Where then drops the job. A job with no links is never
            // returned, even when finished is null.
            return _context.PrintJobs.Select(x => new
            {
                x.PrintJobId, 
                x.Created, 
                x.CountFinished, 
                x.CountTotal, 
                x.CountStarted, 
                JobFilePrintJobs = x.JobFilePrintJobs.Select(y => new 
                { 
                    y.JobFilePrintJobId, 
                    y.PrintJobId,
                    y.JobFileId,
                    y.PrintJob.IsFinished,
                    JobFile = new 
                    {
                        y.JobFile.Thumb,
                        y.JobFile.PrinterGroupId,
                        PrinterGroup = new 
                        { 
                            Printers = y.JobFile.PrinterGroup.Printers.Select(p => new 
                            { 
                                p.PrinterId, 
                                p.Printername, 
                                p.PrinterState, 
                                p.Nozzle,
                                p.CurrentPrintJobId 
                            })
                        },
                        FileGroup = new FileGroup
                        {
                            Name = y.JobFile.FileGroup.Name
                        }
                    }
                })
                .Where(x => finished == null || x.IsFinished == finished)
                .ToList()
            })
            .Where(x => x.JobFilePrintJobs.Count > 0)
            .ToList();
        }

        // GET: api/PrintJob/5
        [Route("{id}")]
        [HttpGet]
        public async Task<ActionResult<PrintJob>> GetPrintJob(int id)
        {
            var printJob = await _context.PrintJobs.FindAsync(id);

            if (printJob == null)
            {
                return NotFound();
            }

            return printJob;
        }


        // PUT: api/PrintJob/5
        [Route("{id}")]
        [HttpPut]
        public async Task<IActionResult> PutPrintJob(int id, PrintJob printJob)
        {
            // Checks that the route id matches the body id before touching the database, and
            // returns 400 if they differ.
            if (id != printJob.PrintJobId)
            {
                return BadRequest();
            }

            // Marks the whole entity as modified, so every mapped property is written from the
            // request body, not only the ones that changed.
            _context.Entry(printJob).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency failure becomes a 404 when the row no longer exists; any other
                // cause is rethrown.
                if (!PrintJobExists(id))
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

        // POST: api/PrintJob
        [HttpPost()]
        public async Task<ActionResult<PrintJob>> PostPrintJob(PrintJob printJob)
        {
            _context.PrintJobs.Add(printJob);
            await _context.SaveChangesAsync();

            // SaveChangesAsync fills in the generated PrintJobId, which the Location header
            // pointing to GetPrintJob then uses.
            return CreatedAtAction("GetPrintJob", new { id = printJob.PrintJobId }, printJob);
        }

        [Route("/api/printjob/setstatus")]
        // POST: api/printjob/setstatus
        [HttpPost()]
        public async Task<ActionResult<PrintJob>> SetPrintJobStatus(PrintJob printJob)
        {
            var existingPrintJob = await _context.PrintJobs.Where(x => x.PrintJobId == printJob.PrintJobId).FirstOrDefaultAsync();
            if (existingPrintJob == null)
            {
                return NotFound();
            }
            // Only IsFinished is copied from the request; its other fields are ignored.
            existingPrintJob.IsFinished = printJob.IsFinished;
            await _context.SaveChangesAsync();

            // Responds 201 with a Location header for the job and echoes the posted body rather
            // than the stored row.
            return CreatedAtAction("GetPrintJob", new { id = printJob.PrintJobId }, printJob);
        }

        // DELETE: api/PrintJob/5
        [Route("{id}")]
        [HttpDelete]
        public async Task<IActionResult> DeletePrintJob(int id)
        {
            var printJob = await _context.PrintJobs.FindAsync(id);
            if (printJob == null)
            {
                return NotFound();
            }

            _context.PrintJobs.Remove(printJob);
            await _context.SaveChangesAsync();

            return NoContent();
        }

        /// <summary>
        /// Runs a synchronous existence query and is called only from PutPrintJob's concurrency
        /// handler.
        /// </summary>
        private bool PrintJobExists(int id)
        {
            return _context.PrintJobs.Any(e => e.PrintJobId == id);
        }
    }
}
