/*
 * Records a FilamentSpoolId with a FilamentStorePositionId, both required ints with no linked
 * objects.
 */
namespace Model;

public class SpoolLog
{
    public int SpoolLogId { get; set; }
    public int FilamentSpoolId { get; set; }
    public int FilamentStorePositionId { get; set; }
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
}
