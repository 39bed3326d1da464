/*
 * Manages file groups and turns a group into a print job. Creating a group and the focus endpoint
 * both clear Focus on every focused group, save, and then set Focus to 1 on a single group, while
 * removefocus only clears. The print-job endpoint creates a PrintJob and links it to each job file
 * in the submitted group and to each selected printer of that file's printer group. Deleting a
 * group hard-deletes its job files and their print-job links, then soft-deletes the group.
 */
using Microsoft.AspNetCore.Mvc;
using Entity;
using Model;
using Model.Helper;
using Microsoft.EntityFrameworkCore;

namespace LocalBackend.Controllers
{
    [Route("api/filegroups")]
    [ApiController]
    public class FileGroupsController : ControllerBase
    {
        private readonly DataContext _context;


        public FileGroupsController(DataContext context)
        {
            _context = context;
        }


        /// <summary>
        /// The leading slash makes this route absolute and ignores the controller prefix, which
        /// here resolves to the same path.
        /// </summary>
        [Route("/api/filegroups")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<FileGroup>>> GetFileGroups()
        {
            if (_context.FileGroups == null)
            {
                return NotFound();
            }

            // Loads each group with its job files, each file's printer group and that group's
            // printers; AsNoTracking because the graph is only serialized.
            return await _context.FileGroups
                .Include(x => x.JobFiles)
                .ThenInclude(x => x.PrinterGroup)
                .ThenInclude(x => x.Printers)
                .AsNoTracking()
                .ToListAsync();
        }


        [HttpGet("{id}")]
        public async Task<ActionResult<FileGroup>> GetFileGroup(int id)
        {
            if (_context.FileGroups == null)
            {
                return NotFound();
            }

            FileGroup? fileGroup = await _context.FileGroups.FindAsync(id);

            if (fileGroup == null)
            {
                return NotFound();
            }

            return fileGroup;
        }


        [HttpPut("{id}")]
        public async Task<IActionResult> PutFileGroup(int id, FileGroup fileGroup)
        {
            if (id != fileGroup.FileGroupId)
            {
                return BadRequest();
            }

            // This is the same update pattern as the other controllers: the whole entity is marked
            // Modified, and a concurrency failure becomes 404 only when the row is gone.
            _context.Entry(fileGroup).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                if (!FileGroupExists(id))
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
        public async Task<ActionResult<FileGroup>> PostFileGroup(FileGroup fileGroup)
        {
            if (_context.FileGroups == null)
            {
                return Problem("Entity set 'DataContext.FileGroups' is null.");
            }

            // The current focus is cleared and saved before the insert, so the new group ends up
            // as the only one with Focus 1.
            List<FileGroup> focusedGroups = await _context.FileGroups.Where(x => x.Focus == 1).ToListAsync();

            foreach (FileGroup focusedGroup in focusedGroups)
            {
                focusedGroup.Focus = 0;
            }

            await _context.SaveChangesAsync();

            // Focus is forced to 1 whatever the client sent.
            fileGroup.Focus = 1;

            _context.FileGroups.Add(fileGroup);
            await _context.SaveChangesAsync();

            return CreatedAtAction("GetFileGroup", new { id = fileGroup.FileGroupId }, fileGroup);
        }


        [Route("/api/filegroup/focus")]
        [HttpPost]
        public async Task<ActionResult<FileGroup>> SetFileGroupFocus(FileGroup fileGroup)
        {
            if (_context.FileGroups == null)
            {
                return Problem("Entity set 'DataContext.FileGroups' is null.");
            }

            // Existence is checked before anything is cleared, so an unknown id leaves the current
            // focus unchanged.
            if (!FileGroupExists(fileGroup.FileGroupId))
            {
                return NotFound();
            }

            List<FileGroup> focusedGroups = await _context.FileGroups.Where(x => x.Focus == 1).ToListAsync();

            foreach (FileGroup focusedGroup in focusedGroups)
            {
                focusedGroup.Focus = 0;
            }

            await _context.SaveChangesAsync();

            // Re-queries the tracked row; the posted object supplies only its FileGroupId.
            FileGroup groupToFocus = await _context.FileGroups.Where(x => x.FileGroupId == fileGroup.FileGroupId).FirstOrDefaultAsync();

            groupToFocus.Focus = 1;

            await _context.SaveChangesAsync();

            // Responds 201 pointing at GetFileGroup and echoes the posted body, not the updated
            // row.
            return  CreatedAtAction("GetFileGroup", new { id = fileGroup.FileGroupId }, fileGroup);
        }

        [Route("/api/filegroup/removefocus")]
        [HttpPost]
        public async Task<ActionResult> RemoveFileGroupFocus()
        {
            if (_context.FileGroups == null)
            {
                return Problem("Entity set 'DataContext.FileGroups' is null.");
            }

            // With no focused group this is a no-op and still returns 200.
            List<FileGroup> focusedGroups = await _context.FileGroups.Where(x => x.Focus == 1).ToListAsync();

            foreach (FileGroup focusedGroup in focusedGroups)
            {
                focusedGroup.Focus = 0;
            }

            await _context.SaveChangesAsync();

            return Ok();
        }


        [Route("/api/filegroup/printjob")]
        [HttpPost]
        public async Task<ActionResult<FileGroup>> PostFileGroupPrintJob(CreatePrintJob createPrintJob)
        {
           // Only CountTotal is taken from the request; the job is saved first so its generated
           // PrintJobId exists for the link rows.
           PrintJob printJob = new PrintJob {  CountTotal = createPrintJob.PrintJob.CountTotal };
           _context.PrintJobs.Add(printJob);
           await _context.SaveChangesAsync();

            // Job files and printers come from the request body, not the database; for example,
            // two job files whose printer groups each have one selected printer yield two
            // JobFilePrintJob and two PrinterPrintJob rows.
            foreach (JobFile jobFile in createPrintJob.FileGroup.JobFiles)
            {
                JobFilePrintJob jobFilePrintJob = new JobFilePrintJob { PrintJobId = printJob.PrintJobId, JobFileId = jobFile.JobFileId };
                _context.JobFilePrintJobs.Add(jobFilePrintJob);
                await _context.SaveChangesAsync();

                foreach (Printer printer in jobFile.PrinterGroup.Printers)
                {
                    // Only printers with Selected == 1 get a link, and each link is saved on its
                    // own.
                    if (printer.Selected == 1)
                    {
                        PrinterPrintJob printerPrintJob = new PrinterPrintJob { PrinterId = printer.PrinterId, PrintJobId = printJob.PrintJobId };
                        _context.PrinterPrintJobs.Add(printerPrintJob);
                        await _context.SaveChangesAsync();
                    }
                }
            }

            return Ok();
        }


        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteFileGroup(int id)
        {
            if (_context.FileGroups == null)
            {
                return NotFound();
            }

            // The group is loaded with its job files so they can be flagged after the hard deletes
            // below.
            FileGroup? fileGroup = await _context.FileGroups.Where(x => x.FileGroupId == id).Include(x => x.JobFiles).FirstOrDefaultAsync();
            if (fileGroup == null)
            {
                return NotFound();
            }


            // For each job file, its JobFilePrintJob links are removed and saved before the file
            // itself is removed, so no link row refers to a removed file when the final save runs.
            List<JobFile> jobFiles = await _context.JobFiles.Where(x => x.FileGroupId == id).ToListAsync();

            foreach (JobFile jobFile in jobFiles)
            {
                List<JobFilePrintJob> jobFilePrintJob = await _context.JobFilePrintJobs.Where(x => x.JobFileId == jobFile.JobFileId).ToListAsync();
                foreach (JobFilePrintJob jfpj in jobFilePrintJob)
                {
                    _context.Remove(jfpj);
                }
                await _context.SaveChangesAsync();

                _context.Remove(jobFile);
            }

            await _context.SaveChangesAsync();

            // Sets the soft-delete flag on the loaded job files and on the group, whose row is
            // kept.
            foreach (JobFile jobFile in fileGroup.JobFiles)
            {
                jobFile.Delete = IsDeleted.YES;
            }

            fileGroup.Delete = IsDeleted.YES;
            await _context.SaveChangesAsync();

            return NoContent();
        }


        private bool FileGroupExists(int id)
        {
            // Null propagation makes Any yield false when the set is null.
            return (_context.FileGroups?.Any(e => e.FileGroupId == id)).GetValueOrDefault();
        }

    }
}
