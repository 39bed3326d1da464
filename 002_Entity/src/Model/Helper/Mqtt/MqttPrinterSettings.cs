namespace Model.Helper.Mqtt;

/// <summary>
/// A payload whose only field is PrinterId, which names the printer concerned.
/// </summary>
public class MqttPrinterSettings
{
    public int PrinterId { get; set; }
}
