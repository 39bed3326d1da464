/*
 * Carries a ScaleEvent together with the ScaleId and Nfc strings.
 */
namespace Model.Helper.Mqtt;

public class MqttScaleEvent
{
    public ScaleEvent ScaleEvent { get; set; }
    public string ScaleId { get; set; }
    public string Nfc { get; set; }
}
