/*
 * On construction, makes sure each application setting has a row, adding any missing one with a
 * default value and a label. Existing rows are never changed. The constructor calls Init without
 * awaiting it, so the final save can finish after construction returns.
 */
using Microsoft.EntityFrameworkCore;
using Model;
using Serilog;

namespace LocalBackend.Startup
{
    public class StartSetup
    {
        private readonly Entity.DataContext _context;

        public StartSetup()
        {
            _context = new Entity.DataContext();
            Init();
        }

        /// <summary>
        /// All missing settings are added to the context first and then saved with a single
        /// SaveChangesAsync call. Any exception is only logged, and none of the pending rows are
        /// written.
        /// </summary>
        private async Task Init()
        {
            try
            {
                CheckSetting(EnumSettings.CostHour, "0.35", "Kosten pro kw/h");
                CheckSetting(EnumSettings.Influx, "0", "InfluxDB");
                CheckSetting(EnumSettings.InfluxToken, "0", "InfluxDB Api Key");
                CheckSetting(EnumSettings.PrinterTracking, "0", "Printer Tracking");
                CheckSetting(EnumSettings.ScaleTracking, "0", "Waage Tracking");
                CheckSetting(EnumSettings.FilamentTracking, "0", "Filament Tracking");
                CheckSetting(EnumSettings.Info, "", "Info");
                Log.Information("settings loaded.");
                await _context.SaveChangesAsync();
                return;
            }
            catch (Exception e)
            {
                Log.Error("can not create setting for cost.");
            }
        }

        private void CheckSetting(EnumSettings enumSettings, String value, String info)
        {
            // This queries the database, not rows still pending in the context. Calling it twice
            // for the same type before saving would add a duplicate.
            var setting = _context.Settings.Where(x => x.Type == enumSettings).FirstOrDefault();
            if (setting == null)
            {
                _context.Settings.Add(new Setting()
                {
                    Value = value,
                    Name = info,
                    Type = enumSettings,
                });
            }
        }
    }
}
