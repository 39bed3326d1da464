/*
 * Holds the heated bed's current temperature, its target and its power value.
 */
namespace Klipper
{
    public class HeaterBed
    {
        public double temperature { get; set; }
        public double target { get; set; }
        public double power { get; set; }
    }
}
