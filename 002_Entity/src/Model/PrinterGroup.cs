/*
 * Names a group that holds Printers and JobFiles, each referring back through its PrinterGroupId;
 * both lists start empty.
 */
namespace Model;

public class PrinterGroup
{
    public int PrinterGroupId { get; set; }
    public string Name { get; set; } = string.Empty;
    public ICollection<Printer> Printers { get; set; } = new List<Printer>();
    public ICollection<JobFile> JobFiles { get; set; } = new List<JobFile>();
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
