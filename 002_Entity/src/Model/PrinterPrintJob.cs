/*
 * Join record linking one Printer to one PrintJob; both ids are nullable.
 */
namespace Model;

public class PrinterPrintJob
{
    public int PrinterPrintJobId { get; set; }
    public int? PrinterId { get; set; }
    public Printer Printer { get; set; }
    public int? PrintJobId { get; set; }
    public PrintJob PrintJob { get; set; }
}
