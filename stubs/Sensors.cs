// Stand-in for the Windows sensor platform (Windows.Foundation, Windows.Devices.Sensors), compiled
// into jalrinor off Windows only. It replays the readings of the text file named by the
// environment variable SENSOR_READINGS; see README.md for its format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Windows.Foundation;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Devices.Sensors
{
    /// <summary>
    /// The lines of the SENSOR_READINGS file, split into words. Blank lines and lines starting
    /// with # are skipped; without the variable there are none.
    /// </summary>
    internal static class SensorReadings
    {
        private static readonly string[][] lines = Load();

        private static string[][] Load()
        {
            string file = Environment.GetEnvironmentVariable("SENSOR_READINGS");
            if (string.IsNullOrEmpty(file))
                return new string[0][];
            return File.ReadAllLines(file)
                .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(words => words.Length > 0 && !words[0].StartsWith("#"))
                .ToArray();
        }

        /// <summary>
        /// The words after the class name of each line for that class, in file order.
        /// </summary>
        internal static List<string[]> Of(string name)
        {
            return lines.Where(words => words[0] == name).Select(words => words.Skip(1).ToArray()).ToList();
        }

        internal static double Number(string word)
        {
            return double.Parse(word, CultureInfo.InvariantCulture);
        }
    }

    public class ReplayReadingChangedEventArgs<TReading>
    {
        public TReading Reading { get; internal set; }
    }

    /// <summary>
    /// A sensor that replays its own lines: one ReadingChanged every ReportInterval milliseconds
    /// from a background thread, starting at the first line when the first handler subscribes
    /// and starting again after the last. Exceptions thrown by handlers are dropped.
    /// </summary>
    public abstract class ReplaySensor<TSensor, TReading, TArgs>
        where TSensor : ReplaySensor<TSensor, TReading, TArgs>
        where TArgs : ReplayReadingChangedEventArgs<TReading>, new()
    {
        private readonly List<TReading> readings;
        private TReading current;
        private TypedEventHandler<TSensor, TArgs> handlers;
        private Thread replay;

        protected ReplaySensor(List<TReading> readings)
        {
            this.readings = readings;
            current = readings[0];
        }

        /// <summary>
        /// A sensor named like the class, or null when the file has no line for it.
        /// </summary>
        protected static TSensor Open(Func<string[], TReading> parse, Func<List<TReading>, TSensor> create)
        {
            List<TReading> readings = SensorReadings.Of(typeof(TSensor).Name).Select(parse).ToList();
            return readings.Count == 0 ? null : create(readings);
        }

        public uint ReportInterval { get; set; }

        public TReading GetCurrentReading()
        {
            return current;
        }

        public event TypedEventHandler<TSensor, TArgs> ReadingChanged
        {
            add
            {
                lock (readings)
                {
                    handlers += value;
                    if (replay == null)
                    {
                        replay = new Thread(Replay) { IsBackground = true };
                        replay.Start();
                    }
                }
            }
            remove
            {
                lock (readings) { handlers -= value; }
            }
        }

        private void Replay()
        {
            for (int i = 0; ; i = (i + 1) % readings.Count)
            {
                // In this stub a ReportInterval of zero, which is its starting value, makes this
                // loop fire with no pause at all, whereas Windows treats zero as the sensor's own
                // default interval.
                Thread.Sleep((int)ReportInterval);
                current = readings[i];
                try
                {
                    handlers?.Invoke((TSensor)this, new TArgs { Reading = current });
                }
                catch (Exception)
                {
                }
            }
        }
    }

    public enum MagnetometerAccuracy { Unknown, Unreliable, Approximate, High }

    public sealed class AccelerometerReading
    {
        internal AccelerometerReading(string[] w)
        {
            AccelerationX = SensorReadings.Number(w[0]);
            AccelerationY = SensorReadings.Number(w[1]);
            AccelerationZ = SensorReadings.Number(w[2]);
        }

        public double AccelerationX { get; }
        public double AccelerationY { get; }
        public double AccelerationZ { get; }
    }

    public sealed class AccelerometerReadingChangedEventArgs : ReplayReadingChangedEventArgs<AccelerometerReading> { }

    public sealed class Accelerometer : ReplaySensor<Accelerometer, AccelerometerReading, AccelerometerReadingChangedEventArgs>
    {
        private Accelerometer(List<AccelerometerReading> readings) : base(readings) { }

        public static Accelerometer GetDefault()
        {
            return Open(w => new AccelerometerReading(w), r => new Accelerometer(r));
        }
    }

    public sealed class GyrometerReading
    {
        internal GyrometerReading(string[] w)
        {
            AngularVelocityX = SensorReadings.Number(w[0]);
            AngularVelocityY = SensorReadings.Number(w[1]);
            AngularVelocityZ = SensorReadings.Number(w[2]);
        }

        public double AngularVelocityX { get; }
        public double AngularVelocityY { get; }
        public double AngularVelocityZ { get; }
    }

    public sealed class GyrometerReadingChangedEventArgs : ReplayReadingChangedEventArgs<GyrometerReading> { }

    public sealed class Gyrometer : ReplaySensor<Gyrometer, GyrometerReading, GyrometerReadingChangedEventArgs>
    {
        private Gyrometer(List<GyrometerReading> readings) : base(readings) { }

        public static Gyrometer GetDefault()
        {
            return Open(w => new GyrometerReading(w), r => new Gyrometer(r));
        }
    }

    public sealed class MagnetometerReading
    {
        internal MagnetometerReading(string[] w)
        {
            MagneticFieldX = (float)SensorReadings.Number(w[0]);
            MagneticFieldY = (float)SensorReadings.Number(w[1]);
            MagneticFieldZ = (float)SensorReadings.Number(w[2]);
            DirectionalAccuracy = Enum.Parse<MagnetometerAccuracy>(w[3]);
        }

        public float MagneticFieldX { get; }
        public float MagneticFieldY { get; }
        public float MagneticFieldZ { get; }
        public MagnetometerAccuracy DirectionalAccuracy { get; }
    }

    public sealed class MagnetometerReadingChangedEventArgs : ReplayReadingChangedEventArgs<MagnetometerReading> { }

    public sealed class Magnetometer : ReplaySensor<Magnetometer, MagnetometerReading, MagnetometerReadingChangedEventArgs>
    {
        private Magnetometer(List<MagnetometerReading> readings) : base(readings) { }

        public static Magnetometer GetDefault()
        {
            return Open(w => new MagnetometerReading(w), r => new Magnetometer(r));
        }
    }

    public sealed class CompassReading
    {
        internal CompassReading(string[] w)
        {
            HeadingMagneticNorth = SensorReadings.Number(w[0]);
            HeadingTrueNorth = SensorReadings.Number(w[1]);
            HeadingAccuracy = Enum.Parse<MagnetometerAccuracy>(w[2]);
        }

        public double HeadingMagneticNorth { get; }
        /// <summary>
        /// This stub always fills this from the file, whereas Windows leaves HeadingTrueNorth null
        /// when the device cannot give a true-north heading.
        /// </summary>
        public double? HeadingTrueNorth { get; }
        public MagnetometerAccuracy HeadingAccuracy { get; }
    }

    public sealed class CompassReadingChangedEventArgs : ReplayReadingChangedEventArgs<CompassReading> { }

    public sealed class Compass : ReplaySensor<Compass, CompassReading, CompassReadingChangedEventArgs>
    {
        private Compass(List<CompassReading> readings) : base(readings) { }

        public static Compass GetDefault()
        {
            return Open(w => new CompassReading(w), r => new Compass(r));
        }
    }

    public sealed class SensorQuaternion
    {
        internal SensorQuaternion(string[] w)
        {
            X = (float)SensorReadings.Number(w[0]);
            Y = (float)SensorReadings.Number(w[1]);
            Z = (float)SensorReadings.Number(w[2]);
            W = (float)SensorReadings.Number(w[3]);
        }

        public float X { get; }
        public float Y { get; }
        public float Z { get; }
        public float W { get; }
    }

    public sealed class OrientationSensorReading
    {
        internal OrientationSensorReading(string[] w)
        {
            Quaternion = new SensorQuaternion(w);
        }

        public SensorQuaternion Quaternion { get; }
    }

    public sealed class OrientationSensorReadingChangedEventArgs : ReplayReadingChangedEventArgs<OrientationSensorReading> { }

    public sealed class OrientationSensor : ReplaySensor<OrientationSensor, OrientationSensorReading, OrientationSensorReadingChangedEventArgs>
    {
        private OrientationSensor(List<OrientationSensorReading> readings) : base(readings) { }

        public static OrientationSensor GetDefault()
        {
            return Open(w => new OrientationSensorReading(w), r => new OrientationSensor(r));
        }
    }

    public sealed class LightSensorReading
    {
        internal LightSensorReading(string[] w)
        {
            IlluminanceInLux = (float)SensorReadings.Number(w[0]);
        }

        public float IlluminanceInLux { get; }
    }

    public sealed class LightSensorReadingChangedEventArgs : ReplayReadingChangedEventArgs<LightSensorReading> { }

    public sealed class LightSensor : ReplaySensor<LightSensor, LightSensorReading, LightSensorReadingChangedEventArgs>
    {
        private LightSensor(List<LightSensorReading> readings) : base(readings) { }

        public static LightSensor GetDefault()
        {
            return Open(w => new LightSensorReading(w), r => new LightSensor(r));
        }
    }
}
