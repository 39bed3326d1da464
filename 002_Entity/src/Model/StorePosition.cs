namespace Model;

/// <summary>
/// Holds a StorePosition that may refer to one FilamentSpool through a nullable FilamentSpoolId.
/// </summary>
public class StorePosition
{
    public int StorePositionId { get; set; }
    public int? FilamentSpoolId { get; set; }
    public FilamentSpool FilamentSpool { get; set; }
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
