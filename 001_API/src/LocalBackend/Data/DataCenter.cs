using Entity;
using LocalBackend.Connection;
using Model.Helper;
using MQTTnet;
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace LocalBackend.Data
{
    /// <summary>
    /// This process-wide static state is shared by every request and MQTT handler.
    /// </summary>
    static public class DataCenter
    {
        public static ConcurrentDictionary<int, PrinterJobState> PrinterJobStates { get; set; } = new ConcurrentDictionary<int, PrinterJobState>();
        public static ConcurrentDictionary<int, DataPower> Power { get; set; } = new ConcurrentDictionary<int, DataPower>();
        /// <summary>
        /// Each scale name maps to a rolling buffer of at most 1000 readings. Once it is full, the
        /// oldest reading is dropped for every new one.
        /// </summary>
        public static ConcurrentDictionary<string, List<ScaleDataPuffer>> Scale { get; set; } = new ConcurrentDictionary<string, List<ScaleDataPuffer>>();

        public static async Task addScaleData(string name, ScaleDataPuffer scaleDataPuffer)
        {
            await Task.Run(async () =>
            {
                // The arrival time in local time overwrites any timestamp the sender supplied.
                scaleDataPuffer.TimeStamp = DateTime.Now;
                //buffer is no array queue, remove first if 1000 entries
                var isKey = Scale.TryGetValue(name, out var list);
                if (!isKey)
                {
                    List<ScaleDataPuffer> scaleDataPufferList = new List<ScaleDataPuffer>();
                    scaleDataPufferList.Add(scaleDataPuffer);
                    Scale.TryAdd(name, scaleDataPufferList);
                    list = scaleDataPufferList;
                }
                else
                {
                    if (list.Count >= 1000)
                    {
                        list.RemoveAt(0);
                    }
                    list.Add(scaleDataPuffer);     
                }

                //calc
                var conpermin = CalculateSmoothedConsumptionPerMinute(list, 100);
                var minutesleft = CalculateSmoothedMinutesUntilZero(list, 100);
                ScaleConsume scaleConsume = new() { Consumption = conpermin, RemainingTime = minutesleft };
                var sendstate = JsonConvert.SerializeObject(scaleConsume);
                // A result is published on every reading to scale/{name}/consume.
                await MQTT.MqttClient.PublishStringAsync("scale/" + name + "/consume", sendstate);
            });     
        }

        /// <summary>
        /// Consumption per minute is (average of the first N values − average of the last N) /
        /// minutes between the first and last reading, rounded to 2 places. For example, 800
        /// falling to 770 over 60 minutes gives 0.5. A positive value means the weight is dropping.
        /// </summary>
        public static double CalculateSmoothedConsumptionPerMinute(List<ScaleDataPuffer> bufferList, int smoothingWindowSize)
        {
            // Sortiere die Liste nach Zeitstempel
            var sortedList = bufferList.OrderBy(p => p.TimeStamp).ToList();

            // Prüfe, ob genügend Daten für das Glättungsfenster vorhanden sind
            if (sortedList.Count < smoothingWindowSize*2)
            {
                return 0;
            }

            List<int> startWindow = new List<int>();
            List<int> endWindow = new List<int>();
            // Berechne den Durchschnittswert am Anfang
            for (int i = 0; i < smoothingWindowSize; i++)
            {
                startWindow.Add(sortedList[i].Value);
            }
            //Berechne den Durchschnittswert am ende
            for (int i = sortedList.Count - smoothingWindowSize; i < sortedList.Count; i++)
            {
                endWindow.Add(sortedList[i].Value);
            }
            var startAverage = startWindow.Average();
            var endAverage = endWindow.Average();

            // Berechne die Zeitdifferenz in Minuten
            var timeDifferenceInMinutes = (sortedList.Last().TimeStamp - sortedList.First().TimeStamp).TotalMinutes;
            // When all readings share one timestamp, this returns 0 instead of dividing by zero.
            if (timeDifferenceInMinutes == 0)
            {
                return 0;
            }
            // Berechne den Unterschied zwischen den geglätteten Werten
            double valueDifference = startAverage - endAverage;
       
            var consumptionPerMinute = valueDifference / timeDifferenceInMinutes;
            // Berechne den Verbrauch pro Zeiteinheit auf Grundlage des geglätteten Werts
            var perTimeUnit = Math.Round(consumptionPerMinute, 2);

            return perTimeUnit;
        }

        /// <summary>
        /// The result is the newest value divided by consumption, truncated. For example, 770 / 0.5
        /// = 1540 minutes. It is null when consumption is zero or negative, which covers a flat or
        /// rising weight and too few readings.
        /// </summary>
        public static int? CalculateSmoothedMinutesUntilZero(List<ScaleDataPuffer> bufferList, int smoothingWindowSize)
        {
            // Berechne den Verbrauch pro Zeitintervall
            double consumptionPerMinute = CalculateSmoothedConsumptionPerMinute(bufferList, smoothingWindowSize);

            // Überprüfe, ob der Verbrauch pro Zeitintervall positiv ist
            if (consumptionPerMinute <= 0)
            {
                return null; // Es ist nicht möglich, die Zeit bis 0 zu berechnen
            }

            int currentValue = bufferList.Last().Value;

            // Berechne die Zeit in Minuten, um von dem aktuellen Wert auf 0 zu gelangen
            double timeUntilZeroMinutes = currentValue / consumptionPerMinute;

            return (int)timeUntilZeroMinutes;
        }

    }
}
