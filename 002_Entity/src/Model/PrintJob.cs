/*
 * Describes a print job by Name, Description, Prio and a DeliveryDate that is not nullable, with
 * the counters CountTotal, CountStarted and CountFinished. Closed is an int beside the IsFinished
 * value; files come through JobFilePrintJob and printers through PrinterPrintJob, both join lists
 * starting empty.
 */
namespace Model;

public class PrintJob
{
    public int PrintJobId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public int Prio { get; set; }
    public int CountTotal { get; set; }
    public int CountStarted { get; set; }
    public int CountFinished { get; set; }
    public int Closed { get; set; }
    public IsFinished IsFinished { get; set; }
    public DateTime DeliveryDate { get; set; }
    public ICollection<JobFilePrintJob> JobFilePrintJobs { get; set; } = new List<JobFilePrintJob>();
    public ICollection<PrinterPrintJob> PrinterPrintJobs { get; set; } = new List<PrinterPrintJob>();
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
