/*
 * Holds the print job's file name, durations, filament used, state text, message and layer info
 * from a Klipper status reply.
 */
namespace Klipper
{
    public class PrintStats
    {
        public string filename { get; set; }
        public double total_duration { get; set; }
        public double print_duration { get; set; }
        public double filament_used { get; set; }
        public string state { get; set; }
        public string message { get; set; }
        public Info info { get; set; }
    }
}
