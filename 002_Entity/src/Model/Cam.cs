/*
 * Holds a Cam record that a Printer refers to through its CamId: Path, Index, and int settings
 * such as Activ, FramesSec, Mirror, ScalH and ScalW, plus Created, Updated and Delete.
 */
namespace Model;

public class Cam
{
    public int CamId { get; set; }
    public string Path { get; set; } = string.Empty;
    public int Index { get; set; }
    public int Activ { get; set; }
    public int FramesSec { get; set; }
    public int Mirror { get; set; }
    public int ScalH { get; set; }
    public int ScalW { get; set; }
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
