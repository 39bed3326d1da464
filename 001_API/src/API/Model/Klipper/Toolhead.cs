/*
 * Holds toolhead data from a Klipper status reply: which axes are homed, the axis limits and
 * position as lists of doubles, print time estimates, the stall count, the active extruder name,
 * and the velocity and acceleration limits.
 */
using System.Collections.Generic;

namespace Klipper
{
    public class Toolhead
    {
        public string homed_axes { get; set; }
        public List<double> axis_minimum { get; set; }
        public List<double> axis_maximum { get; set; }
        public double print_time { get; set; }
        public int stalls { get; set; }
        public double estimated_print_time { get; set; }
        public string extruder { get; set; }
        public List<double> position { get; set; }
        public double max_velocity { get; set; }
        public double max_accel { get; set; }
        public double max_accel_to_decel { get; set; }
        public double square_corner_velocity { get; set; }
    }
}
