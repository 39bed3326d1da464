namespace Model;

public class Mandant
{
    public int MandantId { get; set; }
}
