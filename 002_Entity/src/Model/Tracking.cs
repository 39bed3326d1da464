/*
 * Holds only a TrackingId with Created and Updated times.
 */
namespace Model;

public class Tracking
{
    public int TrackingId { get; set; }
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
}
