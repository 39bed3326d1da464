/*
 * Pairs a double Consumption with an optional RemainingTime that is null when absent.
 */
namespace Model.Helper;

public class ScaleConsume
{
    public double Consumption { get; set; }
    public int? RemainingTime { get; set; }
}
