/*
 * Holds a Store by Name with Created, Updated and Delete fields.
 */
namespace Model;

public class Store
{
    public int StoreId { get; set; }
    public string Name { get; set; } = string.Empty;
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
