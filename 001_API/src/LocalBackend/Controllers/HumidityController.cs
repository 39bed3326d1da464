/*
 * Receives humidity readings and serves their history by identifier. A POST copies the reading's
 * humidity, temperature and power onto each non-deleted spool with the same identifier. It then
 * appends a FilamentHumidity history row and forwards the reading to InfluxDB when that writer is
 * enabled. The GET reads back the stored history rows.
 */
using Entity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Model;
using Model.Helper;
using LocalBackend.Data;

namespace LocalBackend.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class HumidityController : ControllerBase
    {
        private readonly DataContext _context;
        private readonly InfluxWriteService _influxWriteService;

        public HumidityController(DataContext context, InfluxWriteService influxWriteService)
        {
            this._context = context;
            this._influxWriteService = influxWriteService;
        }

        /// <summary>
        /// 取得線上濕度感測器資料
        /// </summary>
        /// <param name="id">machineId</param>
        /// <returns></returns>
        // GET: api/Humidity/1
        [Route("/api/humidity/{id}")]
        [HttpGet]
        public async Task<ActionResult<List<FilamentHumidity>>> GetHumidity(int id)
        {
            // Compares the route id as text with Identifier, so id 1 returns every history row
            // whose Identifier is "1". An id with no match yields an empty list.
            return _context.FilamentHumiditys
                .Where(x => x.Identifier == id.ToString())
                .ToList();
        }

        /// <summary>
        /// MES端濕度資料更新API
        /// </summary>
        /// <param name="humidityData">濕度資料物件</param>
        /// <returns></returns>
        // POST: api/Humidity
        [Route("/api/humidity")]
        [HttpPost]
        public async Task<ActionResult> PostHumidity(HumidityData humidityData)
        {
            // A missing body or identifier returns 204 without touching the database or InfluxDB.
            if (humidityData == null || humidityData.Identifier == null)
            {
                return NoContent();
            }

            // 檢查耗材料號是否已存在
            int count = 0;
            // Spool updates go through this locally created context, while the history row is
            // added and saved through the injected one.
            using (var context = new DataContext())
            {
                count = context.FilamentSpools
                    .Where(x => x.Identifier == humidityData.Identifier)
                    .Count();

                // Spools flagged as deleted keep their old values.
                List<FilamentSpool> activeFilamentSpool = await context.FilamentSpools
                    .Where(x => x.Identifier == humidityData.Identifier && x.Delete == IsDeleted.NO)
                    .ToListAsync();
                foreach (FilamentSpool filamentSpool in activeFilamentSpool)
                {
                    // 更新耗材濕度資訊
                    filamentSpool.Humidity = humidityData.Humidity;
                    filamentSpool.Temperature = humidityData.Temperature;
                    filamentSpool.Power = humidityData.Power;
                    await context.SaveChangesAsync();
                }

                // A history row is written even when no spool matches the identifier.
                _context.FilamentHumiditys.Add(new FilamentHumidity()
                {
                    Identifier = humidityData.Identifier,
                    Humidity = humidityData.Humidity,
                    Temperature = humidityData.Temperature,
                    Power = humidityData.Power
                });
                await _context.SaveChangesAsync();

            }

            // Runs only after both saves complete. When the writer is disabled, the reading is
            // stored only in the local database.
            if (_influxWriteService.IsEnable) await _influxWriteService.SendHumidityAsync(humidityData);


            return Ok();
        }
    }
}
