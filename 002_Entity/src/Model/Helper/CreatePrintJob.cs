/*
 * Carries a PrintJob together with a FileGroup in one object.
 */
namespace Model.Helper;

public class CreatePrintJob
{
    public PrintJob PrintJob { get; set; }
    public FileGroup FileGroup { get; set; }
}
