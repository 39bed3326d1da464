/*
 * Manages G-code job files tied to printer groups: listing, thumbnail updates, upload and soft
 * deletion. Uploads attach to whichever FileGroup is currently focused and store one disk file per
 * job file, named by printer group and job file id. Each upload's MD5 checksum is recorded, and
 * the file is then announced over MQTT. Deletion only flags rows.
 */
using LocalBackend.Connection;
using Entity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Model;

namespace LocalBackend.Controllers
{
    [Route("api/jobfiles")]
    [ApiController]
    public class JobFileController : ControllerBase
    {
        private readonly DataContext _context;
        private readonly MQTT _mqtt;
        private readonly Helper _helper;
        public JobFileController(DataContext dataContext, MQTT mqtt, Helper helper)
        {
            _context = dataContext;
            _mqtt = mqtt;
            _helper = helper;
        }

        /// <summary>
        /// 取作業檔
        /// </summary>
        /// <returns></returns>
        [Route("/api/jobfiles")]
        [HttpGet]
        public async Task<ActionResult<List<JobFile>>> GetFiles()
        {
            // Loads PrinterGroup with each row and applies no filter on the Delete flag.
            return _context.JobFiles
                .Include(x => x.PrinterGroup)
                .ToList();
        }

        [HttpPost("/api/jobfiles/thumb")]
        public async Task<IActionResult> SetThumb(JobFile jobFile)
        {
            // Only Thumb is copied from the posted object. An unknown JobFileId returns 400.
            var model = _context.JobFiles.Where(x => x.JobFileId == jobFile.JobFileId).FirstOrDefault();
            if (model == null)
            {
                return BadRequest();
            }
            model.Thumb = jobFile.Thumb;
            await _context.SaveChangesAsync();
            return Ok();
        }

        [HttpPost("{printerGroupId}")]
        public async Task<IActionResult> OnPostUploadAsync(int printerGroupId, [FromForm] IFormFile[] fileTmp)
        {
            var gcode = "";
            var jobFileId = 0;
            // The first group with Focus equal to 1 is the upload target. Without one, the request
            // fails before any file is read.
            FileGroup? fileGroup = _context.FileGroups.Where(x => x.Focus == 1).FirstOrDefault();
            if (fileGroup == null)
            {
                return BadRequest("no fileGroup seleted");
            }


            // Files are read straight from the request form, and empty ones are skipped.
            var files = Request.Form.Files;
            foreach (IFormFile file in files)
            {
                if (file.Length > 0)
                {
                    // 實際位置的檔名 gcode.jobfileid
                    JobFile newJobFile;
                    if (fileGroup == null)
                    {
                        FileGroup fileG = new FileGroup()
                        {
                            Name = file.FileName
                        };
                        newJobFile = new JobFile()
                        {
                            PrinterGroupId = printerGroupId
                        };
                        fileG.JobFiles.Add(newJobFile);
                        _context.FileGroups.Add(fileG);
                        await _context.SaveChangesAsync();
                    }
                    else
                    {
                        // Keeps at most one job file per printer group within the focused file
                        // group. A repeat upload reuses it and overwrites the same disk file.
                        var jobFile = _context.JobFiles.Where(x => x.PrinterGroupId == printerGroupId && x.FileGroupId == fileGroup.FileGroupId).FirstOrDefault();
                        if (jobFile == null)
                        {
                            newJobFile = new JobFile()
                            {
                                PrinterGroupId = printerGroupId
                            };
                            // A group still carrying the placeholder name "new" takes the uploaded
                            // file's name.
                            if (fileGroup.Name == "new")
                            {
                                fileGroup.Name = file.FileName;
                            }
                            fileGroup.JobFiles.Add(newJobFile);
                            // This save assigns JobFileId, which the disk path below depends on.
                            await _context.SaveChangesAsync();

                        }
                        else
                        {
                            newJobFile = jobFile;
                        }
                    }

                    jobFileId = newJobFile.JobFileId;
                    // For printer group 3 and job file 12, this is data/files/3_12.gcode under the
                    // application's base directory.
                    var path = $"{AppDomain.CurrentDomain.BaseDirectory}/data/files/{printerGroupId}_{newJobFile.JobFileId}.gcode";
                    using (var stream = System.IO.File.Create(path))
                    {
                        await file.CopyToAsync(stream);
                    }
                    // The checksum is taken after the write stream is disposed, so it covers the
                    // complete file.
                    var md5 = _helper.checkMD5(path);

                    //gcode內容
                    using (StreamReader sr = new StreamReader($"{AppDomain.CurrentDomain.BaseDirectory}/data/files/{printerGroupId}_{newJobFile.JobFileId}.gcode"))
                    {
                        // The whole file is held in memory as text for the MQTT message.
                        gcode = sr.ReadToEnd();
                        sr.Close();
                    }
                    newJobFile.Checksum = md5;
                    await _context.SaveChangesAsync();
                }
            }
            // With several files, gcode and jobFileId hold the last non-empty file's values. With
            // none, they stay empty and 0, and the message is still sent.
            await _mqtt.InfoFileUpload(fileGroup, gcode, jobFileId, printerGroupId);

            return Ok();
        }


        //刪除
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var model = await _context.JobFiles.Where(x => x.JobFileId == id).FirstOrDefaultAsync();
            if (model == null)
            {
                return NotFound();
            }
            // Soft delete: the row remains and only its Delete flag changes, then 204 is returned.
            model.Delete = IsDeleted.YES;
            await _context.SaveChangesAsync();
            return NoContent();
        }
    }
}
