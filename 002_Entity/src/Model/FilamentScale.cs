/*
 * Describes a FilamentScale that may refer to one FilamentSpool through a nullable
 * FilamentSpoolId, while the spool refers back through its own FilamentScaleId.
 */
namespace Model;

public class FilamentScale
{
    public int FilamentScaleId { get; set; }
    public string Description { get; set; } = string.Empty;
    public int? FilamentSpoolId { get; set; }
    public FilamentSpool FilamentSpool { get; set; }
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
