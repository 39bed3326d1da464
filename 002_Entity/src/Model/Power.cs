/*
 * Stores a Power entry by Name and IP, which a Printer links through PowerId.
 */
namespace Model;

public class Power
{
    public int PowerId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string IP { get; set; } = string.Empty;
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
