/*
 * Holds layer counts typed as object, so a number or a JSON null both fit.
 */
namespace Klipper
{
    public class Info
    {
        public object total_layer { get; set; }
        public object current_layer { get; set; }
    }
}
