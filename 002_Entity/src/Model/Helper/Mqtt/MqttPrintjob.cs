namespace Model.Helper.Mqtt;

public class MqttPrintjob
{
    public string Print { get; set; }
    public string Gcode { get; set; }
}
