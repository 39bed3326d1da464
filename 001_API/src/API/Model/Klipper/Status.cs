/*
 * Groups the printer objects of one Klipper status reply, each of them typed by its own class in
 * this namespace.
 */
namespace Klipper
{
    public class Status
    {
        public GcodeMove gcode_move { get; set; }
        public Toolhead toolhead { get; set; }
        public Extruder extruder { get; set; }
        public HeaterBed heater_bed { get; set; }
        public PrintStats print_stats { get; set; }
        public DisplayStatus display_status { get; set; }
    }
}
