/*
 * Groups FilamentStorePositions under one Description; each position refers back through its
 * FilamentStoreId, and the list starts empty rather than null.
 */
namespace Model;

public class FilamentStore
{
    public int FilamentStoreId { get; set; }
    public string Description { get; set; } = string.Empty;
    public ICollection<FilamentStorePosition> FilamentStorePositions { get; set; } = new List<FilamentStorePosition>();
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
