// Stand-in for the Windows sensor platform (Windows.Devices.Sensors.Custom), compiled into
// jalrinor off Windows only. The custom sensor replays the CustomSensor lines of the
// SENSOR_READINGS file: a property-set GUID, then values 1, 2, ... of that set.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Devices.Sensors;

namespace Windows.Devices.Sensors.Custom
{
    public sealed class CustomSensorReading
    {
        internal CustomSensorReading(string[] w)
        {
            var properties = new Dictionary<string, object>();
            for (int i = 1; i < w.Length; i++)
                properties[w[0] + " " + i] = SensorReadings.Number(w[i]);
            Properties = properties;
        }

        public IReadOnlyDictionary<string, object> Properties { get; }
    }

    public sealed class CustomSensorReadingChangedEventArgs : ReplayReadingChangedEventArgs<CustomSensorReading> { }

    public sealed class CustomSensor : ReplaySensor<CustomSensor, CustomSensorReading, CustomSensorReadingChangedEventArgs>
    {
        private CustomSensor(List<CustomSensorReading> readings) : base(readings) { }

        public static string GetDeviceSelector(Guid interfaceId)
        {
            return "CustomSensor {" + interfaceId + "}";
        }

        /// <summary>
        /// The one custom sensor of the file, whatever the id; null when it has none.
        /// </summary>
        public static Task<CustomSensor> FromIdAsync(string sensorId)
        {
            return Task.FromResult(Open(w => new CustomSensorReading(w), r => new CustomSensor(r)));
        }
    }
}
