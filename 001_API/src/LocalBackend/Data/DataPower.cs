/*
 * Pairs a power id with its Tasmota state and a timestamp.
 */
using System;

namespace LocalBackend.Data
{
    public class DataPower
    {
        public int PowerId { get; set; }
        public StateModelTasmota State { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
