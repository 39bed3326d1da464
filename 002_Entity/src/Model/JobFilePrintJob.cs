/*
 * Join record linking one JobFile to one PrintJob; both ids are nullable.
 */
namespace Model;

public class JobFilePrintJob
{
    public int JobFilePrintJobId { get; set; }
    public int? JobFileId { get; set; }
    public JobFile JobFile { get; set; }
    public int? PrintJobId { get; set; }
    public PrintJob PrintJob { get; set; }
}
