/*
 * Bundles JobFiles under a Name and Description with an int Focus; each JobFile refers back
 * through FileGroupId, and CreatePrintJob pairs a FileGroup with a PrintJob.
 */
namespace Model;

public class FileGroup
{
    public int FileGroupId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public int Focus { get; set; }
    public ICollection<JobFile> JobFiles { get; set; } = new List<JobFile>();
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
