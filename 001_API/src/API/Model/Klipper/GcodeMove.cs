/*
 * Holds the G-code move state from a Klipper status reply: the speed and extrusion factors,
 * whether coordinates and extrusion are absolute, and three position lists. The properties use the
 * JSON key names so a deserializer can map them by name.
 */
using System.Collections.Generic;

namespace Klipper
{
    public class GcodeMove
    {
        public double speed_factor { get; set; }
        public double speed { get; set; }
        public double extrude_factor { get; set; }
        public bool absolute_coordinates { get; set; }
        public bool absolute_extrude { get; set; }
        public List<double> homing_origin { get; set; }
        public List<double> position { get; set; }
        public List<double> gcode_position { get; set; }
    }
}
