/*
 * Holds one int Value with its TimeStamp.
 */
namespace Model.Helper;

public class ScaleDataPuffer
{
    public DateTime TimeStamp { get; set; }
    public int Value { get; set; }
}
