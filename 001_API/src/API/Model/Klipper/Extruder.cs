/*
 * Holds an extruder's current temperature and its target temperature, both as doubles.
 */
namespace Klipper
{
    public class Extruder
    {
        public double target { get; set; }
        public double temperature { get; set; }
    }
}
