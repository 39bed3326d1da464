/*
 * Exposes create, read, update and delete HTTP actions for printer print job records through the
 * injected DataContext, with the route taken from the controller name. Reads and deletes fetch by
 * primary key and answer 404 when the row is absent. Updates attach the posted object as modified
 * and save it whole, and the private existence check only separates a vanished row from other
 * concurrency failures.
 */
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
	[Route("api/[controller]")]
	[ApiController]
	public class PrinterPrintJobsController : ControllerBase
	{
		private readonly DataContext _context;

		public PrinterPrintJobsController(DataContext context)
		{
			_context = context;
		}

		// GET: api/PrinterPrintJobs
		[HttpGet]
		public async Task<ActionResult<IEnumerable<PrinterPrintJob>>> GetPrinterPrintJobs()
		{
			if (_context.PrinterPrintJobs == null)
			{
				return NotFound();
			}
			// Returns every row, unfiltered and unpaged, so the response grows with the table.
			return await _context.PrinterPrintJobs.ToListAsync();
		}

		// GET: api/PrinterPrintJobs/5
		[HttpGet("{id}")]
		public async Task<ActionResult<PrinterPrintJob>> GetPrinterPrintJob(int id)
		{
			if (_context.PrinterPrintJobs == null)
			{
				return NotFound();
			}
			var printerPrintJob = await _context.PrinterPrintJobs.FindAsync(id);

			if (printerPrintJob == null)
			{
				return NotFound();
			}

			return printerPrintJob;
		}

		// PUT: api/PrinterPrintJobs/5
		// To protect from overposting attacks, see https://go.microsoft.com/fwlink/?linkid=2123754
		[HttpPut("{id}")]
		public async Task<IActionResult> PutPrinterPrintJob(int id, PrinterPrintJob printerPrintJob)
		{
			// The route id and the body key must match. For example, PUT api/PrinterPrintJobs/5
			// with PrinterPrintJobId 7 is rejected with 400 before the database is touched.
			if (id != printerPrintJob.PrinterPrintJobId)
			{
				return BadRequest();
			}

			// Marking the entity Modified makes SaveChangesAsync write all of its columns. Fields
			// left out of the body are therefore saved as their default values.
			_context.Entry(printerPrintJob).State = EntityState.Modified;

			try
			{
				await _context.SaveChangesAsync();
			}
			catch (DbUpdateConcurrencyException)
			{
				// When the save reports a concurrency conflict, a row that no longer exists gets
				// 404, and any other cause is rethrown unchanged.
				if (!PrinterPrintJobExists(id))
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

		// POST: api/PrinterPrintJobs
		// To protect from overposting attacks, see https://go.microsoft.com/fwlink/?linkid=2123754
		[HttpPost]
		public async Task<ActionResult<PrinterPrintJob>> PostPrinterPrintJob(PrinterPrintJob printerPrintJob)
		{
			if (_context.PrinterPrintJobs == null)
			{
				return Problem("Entity set 'DataContext.PrinterPrintJobs'  is null.");
			}
			_context.PrinterPrintJobs.Add(printerPrintJob);
			// Saving before responding sets any database-generated PrinterPrintJobId on the
			// object. CreatedAtAction then uses that id to build the Location URL for
			// GetPrinterPrintJob.
			await _context.SaveChangesAsync();

			return CreatedAtAction("GetPrinterPrintJob", new { id = printerPrintJob.PrinterPrintJobId }, printerPrintJob);
		}

		// DELETE: api/PrinterPrintJobs/5
		[HttpDelete("{id}")]
		public async Task<IActionResult> DeletePrinterPrintJob(int id)
		{
			if (_context.PrinterPrintJobs == null)
			{
				return NotFound();
			}
			// The row must be loaded and tracked before Remove can mark it for deletion. A missing
			// id returns 404 without calling SaveChangesAsync.
			var printerPrintJob = await _context.PrinterPrintJobs.FindAsync(id);
			if (printerPrintJob == null)
			{
				return NotFound();
			}

			_context.PrinterPrintJobs.Remove(printerPrintJob);
			await _context.SaveChangesAsync();

			return NoContent();
		}

		private bool PrinterPrintJobExists(int id)
		{
			// The null-conditional turns a missing set into null, and GetValueOrDefault maps that
			// null to false.
			return (_context.PrinterPrintJobs?.Any(e => e.PrinterPrintJobId == id)).GetValueOrDefault();
		}
	}
}
