/*
 * Pairs a PrinterId with a PrinterState value.
 */
namespace Model.Helper.Mqtt;

public class MQTTPrinterEvent
{
    public int PrinterId { get; set; }
    public PrinterState PrinterState { get; set; }
}
