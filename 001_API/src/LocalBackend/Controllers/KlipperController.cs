/*
 * Forwards a cancel-print command to a printer's Klipper HTTP API at the address in the posted
 * printer's Ip, and reports any exception as a problem response.
 */
using Entity;
using Microsoft.AspNetCore.Mvc;
using Model;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Collections.Concurrent;
using System.IO.Compression;

namespace LocalBackend.Controllers.Custom {
    [Route("api/klipper")]
    [ApiController]
    public class KlipperController : ControllerBase {

        private readonly DataContext _context;

        public KlipperController(DataContext context) {
            _context = context;
        }

        [HttpPost]
        public async Task<ActionResult> PostCancelPrint(Printer printer) {
            try {
                using RestClient client = new("http://" + printer.Ip + "/");
                RestRequest request = new("/printer/print/cancel", Method.Get);
                await client.PostAsync(request);
            } catch (Exception e) {
                // Connection or request failures return a problem response carrying the exception
                // message instead of propagating.
                return Problem(e.Message);
            }
            return Ok();
        }
    }
}
