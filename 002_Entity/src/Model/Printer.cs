/*
 * Describes one printer: Printername and Image, connection fields Ip, ComPort and Baud, BambuSN
 * and BambuAccCode, its build space and PowerAutoOff settings. It links through nullable ids to a
 * Cam, a Power entry, a LineManager, a PrinterGroup, one FilamentSpool and four FilamentScale
 * slots, and reaches jobs through PrinterPrintJob rows.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Model;

public class Printer
{
    public int PrinterId { get; set; }
    public string Printername { get; set; }
    public string Ip { get; set; } = string.Empty;
    public string Image { get; set; }
    public string ComPort { get; set; }
    public int? Baud { get; set; }
    /// <summary>
    /// Both are nullable, so null here means no type or state has been set.
    /// </summary>
    public PrinterType? PrinterType { get; set; }
    public PrinterState? PrinterState { get; set; }
    public string BambuSN { get; set; }
    public string BambuAccCode { get; set; }
    public decimal? Nozzle { get; set; }
    /// <summary>
    /// Plain ints, so an unset build space reads 0 rather than null.
    /// </summary>
    public int SpaceWidth { get; set; }
    public int SpaceHeight { get; set; }
    public int SpaceDeep { get; set; }
    public int PowerAutoOff { get; set; }
    public int PowerAutoOffTemp { get; set; }
    /// <summary>
    /// A bare nullable id with no PrintJob object beside it, unlike the other links in this class.
    /// </summary>
    public int? CurrentPrintJobId { get; set; }
    public int? CamId { get; set; }
    public Cam Cam { get; set; }
    public int? PowerId { get; set; }
    public Power Power { get; set; }
    public int? LineManagerId { get; set; }
    public LineManager LineManager { get; set; }
    public int? PrinterGroupId { get; set; }
    public PrinterGroup PrinterGroup { get; set; }
    public int? FilamentSpoolId { get; set; }
    public FilamentSpool FilamentSpool { get; set; }
    public int? FilamentScaleId { get; set; }
    public FilamentScale FilamentScale { get; set; }
    /// <summary>
    /// FilamentScale1 to FilamentScale3 are separate FilamentScale links beside FilamentScale, each
    /// with its own nullable id.
    /// </summary>
    public int? FilamentScale1Id { get; set; }
    public FilamentScale FilamentScale1 { get; set; }
    public int? FilamentScale2Id { get; set; }
    public FilamentScale FilamentScale2 { get; set; }
    public int? FilamentScale3Id { get; set; }
    public FilamentScale FilamentScale3 { get; set; }
    public ICollection<PrinterPrintJob> PrinterPrintJobs { get; set; } = new List<PrinterPrintJob>();
    /// <summary>
    /// NotMapped keeps Selected out of the database mapping, so its value is never stored and is 0
    /// on each newly built object.
    /// </summary>
    [NotMapped]
    public int Selected { get; set; }
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
