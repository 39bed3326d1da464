/*
 * Carries one Identifier with its Humidity, Temperature and Power values.
 */
namespace Model.Helper;

public class HumidityData
{
    public string Identifier { get; set; }
    public double Humidity { get; set; }
    public double Temperature { get; set; }
    public double Power { get; set; }
}
