/*
 * Describes a file by Checksum, Thumb and a long Size, optionally within a FileGroup and a
 * PrinterGroup. Its link to PrintJobs goes through JobFilePrintJob rows, so one file can belong to
 * many jobs and one job can hold many files.
 */
namespace Model;

public class JobFile
{
    public int JobFileId { get; set; }
    public string Checksum { get; set; } = string.Empty;
    public string Thumb { get; set; } = string.Empty;
    public long Size { get; set; }
    public int? FileGroupId { get; set; }
    public FileGroup FileGroup { get; set; }
    public int? PrinterGroupId { get; set; }
    public PrinterGroup PrinterGroup { get; set; }
    public ICollection<JobFilePrintJob> JobFilePrintJobs { get; set; } = new List<JobFilePrintJob>();
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
