/*
 * Shows live readings from the platform's default accelerometer, gyrometer and magnetometer, and
 * from a custom sensor of one vendor-defined type, in a WPF window. The constructor looks up the
 * three default sensors and starts a device watcher whose Added handler opens the custom sensor
 * into a static field. If any sensor is present, it then starts the polling loop. The static
 * anySensorFound flag is checked and set only on the window's thread, so the constructor or the
 * watcher handler starts the loop and the other does not. The loop reads each present sensor every
 * pass and writes rounded values into the text boxes, while an access-change handler can clear the
 * custom sensor so the loop stops reading it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Windows.Devices.Enumeration;
using Windows.Devices.Custom;
using Windows.Devices.SerialCommunication;
using System.Threading;
using Windows.Foundation;
using Windows.Devices.Sensors;
using Windows.Devices.Sensors.Custom;

namespace cyteRia
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static, so it is shared with OnCustomSensorAdded and kept after the window closes; once
        /// true, no further call here starts another sampling loop.
        /// </summary>
        public static bool anySensorFound = false;
        /// <summary>
        /// Each of these stays null when GetDefault finds no such sensor, and every null one is
        /// skipped by start_samples, leaving its Found label untouched.
        /// </summary>
        public static Accelerometer _Accelerometer = null;
        public static Gyrometer _gyrometer = null;
        public static Magnetometer _magnetometer = null;

        /// <summary>
        /// Vendor type ID used both for the watcher's device selector and for the access
        /// information object, so both follow the same class of custom sensors.
        /// </summary>
        private static Guid GUIDCustomSensorDeviceVendorDefinedTypeID = Guid.Parse("{78ebbf02-9b2d-49e6-92e6-09b6b9454e4f}");
        private static CustomSensor _secondaryaccelerometer = null;
        private static string customSensorSelector = CustomSensor.GetDeviceSelector(GUIDCustomSensorDeviceVendorDefinedTypeID);

        private static DeviceWatcher watcher = DeviceInformation.CreateWatcher(customSensorSelector);
        private DeviceAccessInformation deviceAccessInformation;

        private const string CustomField1 = @"{bbbc1b24-dee8-4c87-ae30-6b0a0306d857} 1";
        private const string CustomField2 = @"{bbbc1b24-dee8-4c87-ae30-6b0a0306d857} 2";
        private const string CustomField3 = @"{bbbc1b24-dee8-4c87-ae30-6b0a0306d857} 3";
        private const string CustomField4 = @"{bbbc1b24-dee8-4c87-ae30-6b0a0306d857} 4";
        private const string CustomField5 = @"{bbbc1b24-dee8-4c87-ae30-6b0a0306d857} 5";

        public MainWindow()
        {
            InitializeComponent();

            _Accelerometer = Accelerometer.GetDefault();
            _gyrometer = Gyrometer.GetDefault();
            _magnetometer = Magnetometer.GetDefault();

            // Rebuilds the selector and watcher, replacing the ones from the static initializers;
            // Added is subscribed before Start so devices already present when enumeration begins
            // also reach the handler.
            customSensorSelector = CustomSensor.GetDeviceSelector(GUIDCustomSensorDeviceVendorDefinedTypeID);
            watcher = DeviceInformation.CreateWatcher(customSensorSelector);
            watcher.Added += OnCustomSensorAdded;
            watcher.Start();
            // The check below reads _secondaryaccelerometer, which only OnCustomSensorAdded sets,
            // after an await. If that has not finished within this pause, the secondary sensor
            // counts as absent for the rest of the constructor, and OnCustomSensorAdded starts the
            // sampling itself when no other sensor has.
            Thread.Sleep(100);
            deviceAccessInformation = DeviceAccessInformation.CreateFromDeviceClassId(GUIDCustomSensorDeviceVendorDefinedTypeID);
            deviceAccessInformation.AccessChanged += OnAccessChanged;
            // No sensor of any kind: only the accelerometer label is marked, and the placeholder
            // delay runs instead of sampling; a custom sensor reported later can still start
            // sampling through OnCustomSensorAdded.
            if (_Accelerometer == null && _gyrometer == null && _magnetometer == null && _secondaryaccelerometer == null)
            {
                isAccelFound.Text = "Not Found";

                // Not awaited: it returns at its first delay, so the constructor carries on at
                // once.
                dummySamples();
            }
            else
            {
                anySensorFound = true;
            }

            if (anySensorFound)
            {
                // Select a report interval that is both suitable for the purposes of the app and supported by the sensor.
                // This value will be used later to activate the sensor.
                if (_Accelerometer != null)
                {
                    // Report interval in milliseconds: 20 ms is about 50 readings a second,
                    // shorter than the loop's 50 ms pause, so each poll gets a recent value.
                    _Accelerometer.ReportInterval = 20;
                }

                // Not awaited: it runs on this thread until its first delay, so the Found labels
                // and first readings are set before the constructor returns, and the rest of the
                // loop then resumes on the dispatcher.
                start_samples();
            }
        }

        /// <summary>
        /// Any status other than Allowed drops the custom sensor so the loop skips it; a later
        /// Allowed does not bring it back here, since only OnCustomSensorAdded assigns a sensor.
        /// </summary>
        private async void OnAccessChanged(DeviceAccessInformation sender, DeviceAccessChangedEventArgs e)
        {
            if (e.Status != DeviceAccessStatus.Allowed)
            {
                _secondaryaccelerometer = null;
            }
            await Task.Delay(10);
        }

        /// <summary>
        /// Runs for each matching device the watcher reports, so a second device replaces the first
        /// in the shared field.
        /// </summary>
        public async void OnCustomSensorAdded(DeviceWatcher watcher, DeviceInformation customSensorDevice)
        {
            try
            {
                // FromIdAsync can yield null or throw, and both cases are reported to the user. An
                // exception leaves the previous value in place.
                _secondaryaccelerometer = await CustomSensor.FromIdAsync(customSensorDevice.Id);
                // A null result also overwrites any earlier sensor, so the loop stops reading the
                // one it had.
                if (_secondaryaccelerometer == null)
                {
                    MessageBox.Show("SRA Not detected.");
                }
                else
                {
                    // On the window's thread, after the constructor: start the sampling if no
                    // sensor started it there.
                    Dispatcher.Invoke(() =>
                    {
                        if (!anySensorFound)
                        {
                            anySensorFound = true;
                            start_samples();
                        }
                    });
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("SRA Not detected: " + e.Message);
            }
        }




        /// <summary>
        /// Waits 500 times for 20 ms, about 10 seconds in all, and reads or shows nothing.
        /// </summary>
        public async void dummySamples()
        {
            for (int i = 500; i > 0; i--)
            {
                await Task.Delay(20);
            }
        }

        private async void Result_TextChanged(object sender, RoutedEventArgs e)
        {
            await Task.Delay(20);
        }



        public async void start_samples()
        {
            // Scratch values reused by every sensor block below; each block overwrites them before
            // use.
            double curaccelX = 0, curaccelY = 0, curaccelZ = 0;

            if (_Accelerometer != null)
            {
                this.isAccelFound.Text = "Found";
            }

            if (_gyrometer != null)
            {
                this.isGyroFound.Text = "Found";
            }


            // The custom sensor may be found after this point; its label is then set only if it is
            // the sensor that starts this loop, though its values are still shown.
            if (_secondaryaccelerometer != null)
            {
                this.isSRAFound.Text = "Found";
            }

            if (_magnetometer != null)
            {
                this.isMagFound.Text = "Found";
            }



            // No exit condition; each pass adds its own work time to the 50 ms pause, so there are
            // at most about 20 passes a second.
            while (true)
            {

                if (_Accelerometer != null)
                {
                    AccelerometerReading reading = _Accelerometer.GetCurrentReading();
                    if (reading != null)
                    {
                        // Math.Round rounds halves to even and keeps three decimals, e.g. 0.98764
                        // g becomes 0.988.
                        curaccelX = Math.Round(reading.AccelerationX, 3);    // Acceleration along X, Y, Z in g's
                        curaccelY = Math.Round(reading.AccelerationY, 3);    // Acceleration along X, Y, Z in g's
                        curaccelZ = Math.Round(reading.AccelerationZ, 3);    // Acceleration along X, Y, Z in g's

                        this.accelXValue.Text = curaccelX.ToString();
                        this.accelYValue.Text = curaccelY.ToString();
                        this.accelZValue.Text = curaccelZ.ToString();
                    }

                }

                if (_gyrometer != null)
                {
                    GyrometerReading reading = _gyrometer.GetCurrentReading();

                    if (reading != null)
                    {
                        // Angular velocity in degrees per second, kept to two decimals, e.g.
                        // 12.348 becomes 12.35.
                        curaccelX = Math.Round(reading.AngularVelocityX, 2);
                        curaccelY = Math.Round(reading.AngularVelocityY, 2);
                        curaccelZ = Math.Round(reading.AngularVelocityZ, 2);

                        this.gyroXValue.Text = curaccelX.ToString();
                        this.gyroYValue.Text = curaccelY.ToString();
                        this.gyroZValue.Text = curaccelZ.ToString();
                    }

                }

                if (_magnetometer != null)
                {
                    MagnetometerReading reading = _magnetometer.GetCurrentReading();

                    if (reading != null)
                    {
                        // Magnetic field in microteslas, kept to three decimals like the
                        // accelerometer.
                        curaccelX = Math.Round(reading.MagneticFieldX, 3);
                        curaccelY = Math.Round(reading.MagneticFieldY, 3);
                        curaccelZ = Math.Round(reading.MagneticFieldZ, 3);
                        this.magXValue.Text = curaccelX.ToString();
                        this.magYValue.Text = curaccelY.ToString();
                        this.magZValue.Text = curaccelZ.ToString();
                    }

                }

                if (_secondaryaccelerometer != null)
                {
                    // Property keys are the shared format GUID plus an index. 1 is shown as the
                    // angle, 2 as the mode, and 3 to 5 as X, Y and Z. The access handler can clear
                    // the field on another thread since the check above.
                    var reading = _secondaryaccelerometer?.GetCurrentReading();

                    if (reading != null)
                    {
                        this.sraAngle.Text = reading.Properties[CustomField1].ToString();
                        this.sraMode.Text = reading.Properties[CustomField2].ToString();

                        // Values arrive as objects and go through their string form; ToString and
                        // float.Parse both use the current culture, so they agree on the decimal
                        // separator. A non-numeric value throws here and propagates out of this
                        // async void method onto the dispatcher.
                        float sraX = float.Parse(reading.Properties[CustomField3].ToString());
                        float sraY = float.Parse(reading.Properties[CustomField4].ToString());
                        float sraZ = float.Parse(reading.Properties[CustomField5].ToString());

                        // The float is widened to double before rounding, e.g. 0.1f becomes about
                        // 0.100000001 and then rounds to 0.1.
                        curaccelX = Math.Round(sraX, 3);
                        curaccelY = Math.Round(sraY, 3);
                        curaccelZ = Math.Round(sraZ, 3);
                        this.sraXValue.Text = curaccelX.ToString();
                        this.sraYValue.Text = curaccelY.ToString();
                        this.sraZValue.Text = curaccelZ.ToString();
                    }
                }

                // Yields the window's thread so input and rendering go on; the next pass resumes
                // on that same thread.
                await Task.Delay(50);
            }
        }

        /// <summary>
        /// Like every text-change handler below, this only waits 10 ms and returns, so it changes
        /// nothing that start_samples writes.
        /// </summary>
        private async void Cur_AccelX_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_AccelY_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_AccelZ_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_IsAcclFound_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_GyroX_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_GyroY_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_GyroZ_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_IsGyroFound_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_MagX_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_MagY_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_MagZ_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_IsMagFound_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }
        private async void Cur_sraX_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_sraY_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_sraZ_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_IsSRAFound_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        /// <summary>
        /// The angle and mode handlers follow the same form for the boxes filled from custom
        /// properties 1 and 2.
        /// </summary>
        private async void Cur_Angle_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

        private async void Cur_Mode_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(10);
        }

    }
}
