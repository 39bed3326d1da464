/*
 * Names a GroupName for Printers; each Printer refers back through its LineManagerId.
 */
namespace Model;

public class LineManager
{
    public int LineManagerId { get; set; }
    public string GroupName { get; set; }
    public ICollection<Printer> Printers { get; set; } = new List<Printer>();
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
