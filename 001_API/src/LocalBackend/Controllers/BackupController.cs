/*
 * Exposes two HTTP endpoints: one downloads a backup produced by Backup.CreateBackup as a zip
 * file, and one accepts an uploaded zip archive. The upload is unpacked into data/import under the
 * application's base directory, and then the host is asked to stop.
 */
using Entity;
using LocalBackend.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Model;
using System.IO.Compression;

namespace LocalBackend.Controllers
{
    [Route("api/backup")]
    [ApiController]
    public class BackupController : ControllerBase
    {
        private readonly DbContext _dbContext;
        private readonly IHostApplicationLifetime _appLifetime;
        public BackupController(DataContext dataContext, IHostApplicationLifetime appLifetime)
        {
            _dbContext = dataContext;
            _appLifetime = appLifetime;
        }

        [HttpGet]
        [Route("/api/backup/create")]
        public async Task<ActionResult<IEnumerable<Cam>>> GetBackup()
        {
            var outputname = "data.zip";
            string ctype = "application/zip";

            Backup backup = new Backup();
            // The backup content comes entirely from Backup.CreateBackup. This action only wraps
            // the result as a download named data.zip with the zip content type.
            var result = backup.CreateBackup();

            return File(result, ctype, outputname);
        }

        [HttpPost("upload")]
        public IActionResult Upload(IFormFile file)
        {
            if (file == null || file.Length == 0)
            {
                return BadRequest("File is not selected");
            }

            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "import");
            if (Directory.Exists(path))
            {
                Directory.Delete(path, false);
            }
            Directory.CreateDirectory(path);

            // Path.GetFileName strips any directory part of the client-supplied name, so the
            // upload is written directly inside the import directory.
            var filePath = Path.Combine(path, Path.GetFileName(file.FileName));

            using (var stream = new FileStream(filePath, FileMode.Create))
            {
                file.CopyTo(stream);
            }
            // The archive is extracted into the same directory it was saved to and then deleted,
            // so only its contents remain. StopApplication runs only after that, asking the host
            // to shut down.
            ZipFile.ExtractToDirectory(filePath, path);

            System.IO.File.Delete(filePath);
            _appLifetime.StopApplication();
            return Ok("File uploaded and extracted successfully");
        }

    }
}
