/*
 * Wraps a single string Code in an object.
 */
namespace Model.Helper;

public class Gcode
{
    public string Code { get; set; }
}
