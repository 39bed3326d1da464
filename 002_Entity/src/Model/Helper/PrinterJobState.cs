/*
 * Holds one printer's status: current and target Nozzle and Bed values as decimals, Percent, File,
 * and the SecTimeTotal, SecTimePast and SecTimeRemaining ints.
 */
namespace Model.Helper;

public class PrinterJobState
{
    public int PrinterId { get; set; }
    public PrinterState Status { get; set; }
    public decimal Nozzle { get; set; }
    public decimal NozzleTarget { get; set; }
    public decimal Bed { get; set; }
    public decimal BedTarget { get; set; }
    public decimal Percent { get; set; }
    public string File { get; set; }
    public int SecTimeTotal { get; set; }
    public int SecTimePast { get; set; }
    public int SecTimeRemaining { get; set; }
}
