/*
 * Writes printer temperature status and filament box climate readings as points to InfluxDB. The
 * constructor starts a background settings lookup. A client is created only when the Influx
 * setting equals "1" and an InfluxToken setting exists, and only then does IsEnable become true.
 * Each send first asks the server whether it is ready and skips the write if it is not. Errors are
 * logged and not rethrown.
 */
using Entity;
using InfluxDB.Client;
using Microsoft.EntityFrameworkCore;
using Model;
using Model.Helper;
using Serilog;

namespace LocalBackend.Data
{
    public class InfluxWriteService
    {
        private InfluxDBClient Client { get; set; }
        private InfluxDB.Client.WriteApiAsync? WriteApi { get; set; }

        /// <summary>
        /// Stays false until ConnectAsync has created both the client and the write API.
        /// </summary>
        public bool IsEnable { get; set; } = false;
        public Setting SettingAPI { get; set; }

        public int IsConnected { get; set; } = 0;

        public InfluxWriteService()
        {
            LoadSettings();
        }

        /// <summary>
        /// The database lookups run in an unawaited Task.Run, so the constructor returns before
        /// they finish. Right after construction, Client and SettingAPI may still be null.
        /// </summary>
        private async void LoadSettings()
        {
            Task.Run(async () =>
            {
                using DataContext context = new DataContext();
                Setting? isenable = await context.Settings.Where(x => x.Type == EnumSettings.Influx).FirstOrDefaultAsync();          
                // Only the exact string "1" enables export. Any other value, or a missing row,
                // leaves the service disabled.
                if (isenable != null && isenable.Value == "1")
                {
                    Setting? settingAPI = await context.Settings.Where(x => x.Type == EnumSettings.InfluxToken).FirstOrDefaultAsync();
                    SettingAPI = settingAPI;

                    if (SettingAPI != null)
                    {
                        _ = ConnectAsync();
                    }
                }
            });
        }

        private async Task ConnectAsync()
        {
            try
            {
                // The InfluxToken setting's value is passed as the auth token. If building the
                // client throws, the exception is swallowed and IsEnable stays false.
                Client = new InfluxDBClient("http://localhost:8086", SettingAPI.Value);
                WriteApi = Client.GetWriteApiAsync();
                IsEnable = true;
            }
            catch (Exception)
            {
  
            }               
        }

        public async Task SendPrinterStatusAsync(PrinterJobState status)
        {
            try
            {

                // The ready check is made on every write. When the server is not ready, the point
                // is dropped rather than kept for later.
                var isready = await Client.ReadyAsync();
                if (isready.Status != InfluxDB.Client.Api.Domain.Ready.StatusEnum.Ready) { return; }

                // Each call writes one point under measurement 3d_printer, tagged with the printer
                // id and type "status". It holds the actual and target temperatures of the nozzle
                // and bed, stamped to the second in UTC.
                var point = InfluxDB.Client.Writes.PointData.Measurement("3d_printer")
                    .Tag("printerId", status.PrinterId.ToString())
                    .Tag("type", "status")
                    .Field("nozzle", status.Nozzle)
                    .Field("nozzleTarget", status.NozzleTarget)
                    .Field("bed", status.Bed)
                    .Field("bedTarget", status.BedTarget)
                    .Timestamp(DateTime.UtcNow, InfluxDB.Client.Api.Domain.WritePrecision.S);

                await WriteApi.WritePointAsync(point, "3DMES", "3DMES");
            }
            catch (Exception ex)
            {
                Log.Error("InfluxDb Druckerdaten nicht gespeichert: " + ex.Message);
            }

        }

        public async Task SendHumidityAsync(HumidityData humidityData)
        {
            try
            {
                var isready = await Client.ReadyAsync();
                if (isready.Status != InfluxDB.Client.Api.Domain.Ready.StatusEnum.Ready) { return; }

                // Climate readings are distinguished by the sensor's Identifier tag and carry
                // temperature and humidity fields.
                var point = InfluxDB.Client.Writes.PointData.Measurement("filamentbox")
                    .Tag("identifier", humidityData.Identifier.ToString())
                    .Field("temperature", humidityData.Temperature)
                    .Field("humidity", humidityData.Humidity)
                    .Timestamp(DateTime.UtcNow, InfluxDB.Client.Api.Domain.WritePrecision.S);

                await WriteApi.WritePointAsync(point, "3DMES", "3DMES");
            }
            catch (Exception ex)
            {
                Log.Error("InfluxDb Luftfeuchtigkeit nicht gespeichert: " + ex.Message);
            }
        }

    }
}
