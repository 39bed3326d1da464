/*
 * Gives one numbered Position inside a FilamentStore, linked by the nullable FilamentStoreId, and
 * lists the FilamentSpools whose FilamentStorePositionId refers here; that list starts empty.
 */
namespace Model;

public class FilamentStorePosition
{
    public int FilamentStorePositionId { get; set; }
    public int Position { get; set; }
    public int? FilamentStoreId { get; set; }
    public FilamentStore FilamentStore { get; set; }
    public ICollection<FilamentSpool> FilamentSpools { get; set; } = new List<FilamentSpool>();
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
