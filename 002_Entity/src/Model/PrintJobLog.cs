/*
 * Logs a printer and spool with start and end times, FilamentStart and FilamentEnd as doubles,
 * PowerStart and PowerEnd as decimals, and CostFilament and CostPower. Every one of these is
 * nullable, while IsFinished here is a plain int, unlike PrintJob, where it has the IsFinished
 * type.
 */
namespace Model;

public class PrintJobLog
{
    public int PrintJobLogId { get; set; }
    public int? PrinterId { get; set; }
    public Printer Printer { get; set; }
    public int? FilamentSpoolId { get; set; }
    public FilamentSpool FilamentSpool { get; set; }
    public DateTime? TimeStart { get; set; }
    public DateTime? TimeEnd { get; set; }
    public double? FilamentStart { get; set; }
    public double? FilamentEnd { get; set; }
    public decimal? PowerStart { get; set; }
    public decimal? PowerEnd { get; set; }
    public decimal? CostFilament { get; set; }
    public decimal? CostPower { get; set; }
    public int IsFinished { get; set; }
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
