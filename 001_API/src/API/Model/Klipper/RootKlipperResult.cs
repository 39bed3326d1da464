/*
 * Outer wrapper whose single result property holds the event time and status.
 */
namespace Klipper
{
    public class RootKlipperResult
    {
        public Result result { get; set; }
    }
}
