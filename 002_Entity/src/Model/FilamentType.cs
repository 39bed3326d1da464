/*
 * Describes a kind of filament by Manufacturer, Description, Color, a decimal Diameter, int
 * NozzleTemperature and BadTemperature, and an optional Cost. FilamentSpools lists the spools
 * whose FilamentTypeId refers to it and starts empty.
 */
namespace Model;

public class FilamentType
{
    public int FilamentTypeId { get; set; }
    public string Manufacturer { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Color { get; set; } = string.Empty;
    public decimal Diameter { get; set; }
    public int NozzleTemperature { get; set; }
    public int BadTemperature { get; set; }
    public decimal? Cost { get; set; }
    public ICollection<FilamentSpool> FilamentSpools { get; set; } = new List<FilamentSpool>();
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
