/*
 * Holds the print progress value read from a Klipper display status object.
 */
namespace Klipper
{
    public class DisplayStatus
    {
        public double progress { get; set; }
    }
}
