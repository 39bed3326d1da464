/*
 * Stores Humidity, Temperature and Power against an Identifier, the same four values HumidityData
 * carries, with Created and Updated but no Delete field.
 */
namespace Model;

public class FilamentHumidity
{
    public int FilamentHumidityId { get; set; }
    public string Identifier { get; set; } = string.Empty;
    public double Humidity { get; set; }
    public double Temperature { get; set; }
    public double Power { get; set; }
    public DateTime? Created { get; set; }
    public DateTime? Updated { get; set; }
}
