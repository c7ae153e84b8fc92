// Stand-in for the Windows sensor platform (Windows.Devices.Enumeration), compiled into jalrinor
// off Windows only. The watcher finds the custom sensor when the SENSOR_READINGS file has
// CustomSensor lines; access to it is what its DeviceAccessInformation line says.
using System;
using Windows.Devices.Sensors;
using Windows.Foundation;

namespace Windows.Devices.Enumeration
{
    public enum DeviceAccessStatus { Unspecified, Allowed, DeniedByUser, DeniedBySystem }

    public sealed class DeviceInformation
    {
        internal DeviceInformation(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public static DeviceWatcher CreateWatcher(string aqsFilter)
        {
            return new DeviceWatcher(aqsFilter);
        }
    }

    public sealed class DeviceWatcher
    {
        private readonly string selector;

        internal DeviceWatcher(string selector)
        {
            this.selector = selector;
        }

        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;

        /// <summary>
        /// Raises Added for the custom sensor, if there is one, before it returns.
        /// </summary>
        public void Start()
        {
            if (SensorReadings.Of("CustomSensor").Count > 0)
                Added?.Invoke(this, new DeviceInformation(selector));
        }
    }

    public sealed class DeviceAccessChangedEventArgs
    {
        internal DeviceAccessChangedEventArgs(DeviceAccessStatus status)
        {
            Status = status;
        }

        public DeviceAccessStatus Status { get; }
    }

    public sealed class DeviceAccessInformation
    {
        public static DeviceAccessInformation CreateFromDeviceClassId(Guid deviceClassId)
        {
            return new DeviceAccessInformation();
        }

        /// <summary>
        /// Each handler is called at once, while it subscribes, with the file's access status;
        /// without a DeviceAccessInformation line it is never called.
        /// </summary>
        public event TypedEventHandler<DeviceAccessInformation, DeviceAccessChangedEventArgs> AccessChanged
        {
            add
            {
                var lines = SensorReadings.Of("DeviceAccessInformation");
                if (lines.Count > 0)
                    value(this, new DeviceAccessChangedEventArgs(Enum.Parse<DeviceAccessStatus>(lines[0][0])));
            }
            remove { }
        }
    }
}
