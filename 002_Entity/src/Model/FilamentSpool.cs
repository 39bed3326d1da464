/*
 * Describes one spool by Identifier, Nfc and Info, with Length and LengthTotal, Weight, WeightNew
 * and WeightOffset, and nullable links to its FilamentType, FilamentStorePosition, FilamentScale
 * and Printer. Each link is a nullable id plus an object, so a spool can be stored with none of
 * them set.
 */
namespace Model;

public class FilamentSpool
{
    public int FilamentSpoolId { get; set; }
    public string Identifier { get; set; } = string.Empty;
    public string Nfc { get; set; } = string.Empty;
    public string Info { get; set; } = string.Empty;
    public double? Length { get; set; }
    public double? LengthTotal { get; set; }
    public double? Weight { get; set; }
    public double? WeightNew { get; set; }
    public int? WeightOffset { get; set; }
    /// <summary>
    /// These repeat the fields of FilamentHumidity and HumidityData, but here they are nullable, so
    /// a spool without a reading holds null.
    /// </summary>
    public double? Humidity { get; set; }
    public double? Temperature { get; set; }
    public double? Power { get; set; }
    public int? FilamentTypeId { get; set; }
    public FilamentType FilamentType { get; set; }
    public int? FilamentStorePositionId { get; set; }
    public FilamentStorePosition FilamentStorePosition { get; set; }
    public int? FilamentScaleId { get; set; }
    public FilamentScale FilamentScale { get; set; }
    public int? PrinterId { get; set; }
    public Printer Printer { get; set; }
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
    public IsDeleted Delete { get; set; }
}
