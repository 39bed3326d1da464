/*
 * Pairs a status snapshot with the event time reported alongside it.
 */
namespace Klipper
{
    public class Result
    {
        public double eventtime { get; set; }
        public Status status { get; set; }
    }
}
