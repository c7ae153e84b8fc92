/*
 * Reads Windows sensors from the command line and either streams their readings as text or runs a
 * check on a device at rest that ends with Pass or Fail for each sensor. Main turns the flags into
 * static fields and looks up each requested sensor. The secondary accelerometer is found through a
 * device watcher and a 500 ms wait, the others through GetDefault. Main then sets a shared sample
 * budget and attaches one ReadingChanged handler per sensor at a 20 ms interval. Every handler
 * decrements the budget under syncLockCnt, and in budgeted runs Main spins until the budget drops
 * below 1, then detaches the handlers and prints the pass flags they left. File output goes
 * through dumpFile under syncLock and needs -d to have opened the file first.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using Windows.Devices.Enumeration;
using Windows.Devices.Sensors;
using Windows.Devices.Sensors.Custom;
using Windows.Foundation;

namespace ConsoleApplication4
{
    /// <summary>
    /// Nearly all state is static and shared. Main sets it from the flags before any handler is
    /// attached, and the handlers then update counters, reference readings and pass flags as
    /// readings arrive.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Property keys read from each custom sensor reading. Both custom handlers and
        /// OnAccessChanged treat key 1 as an angle, key 2 as a mode and keys 3 to 5 as the X, Y and
        /// Z axes.
        /// </summary>
        private const string CustomField1 = "{bbbc1b24-dee8-4c87-ae30-6b0a0306d857} 1";
        private const string CustomField2 = "{bbbc1b24-dee8-4c87-ae30-6b0a0306d857} 2";
        private const string CustomField3 = "{bbbc1b24-dee8-4c87-ae30-6b0a0306d857} 3";
        private const string CustomField4 = "{bbbc1b24-dee8-4c87-ae30-6b0a0306d857} 4";
        private const string CustomField5 = "{bbbc1b24-dee8-4c87-ae30-6b0a0306d857} 5";

        /// <summary>
        /// noofsample is the remaining sample budget shared by every handler. totalNoOfsample is
        /// the starting budget and feeds only the time estimate. noofsensorfound counts the sensors
        /// Main found, and the wait loop in Main runs only while it is above 0.
        /// </summary>
        static int noofsample = 0, noofsensorfound = 0, totalNoOfsample = 0;
        /// <summary>
        /// Flags that hold 0 or 1. sampleloop lets Main stop once the budget runs out and is set by
        /// -n and by every test flag. calibration is set by -c, factoryTest by -f,
        /// factorySensorTest by -s, verboseOut by -v, verboseOutAllData by -w and Fileflag by -d.
        /// </summary>
        static int sampleloop = 0, calibration = 0, factoryTest = 0, factorySensorTest = 0, verboseOut = 0, verboseOutAllData = 0, Fileflag = 0;
        static DateTime time = DateTime.Now;
        /// <summary>
        /// Main resets this just before the handlers are attached, so the elapsed milliseconds in
        /// every streamed line, and the final total time, leave out the time spent on lookup.
        /// </summary>
        static DateTime starttime = DateTime.Now;
        static DateTime abstime = DateTime.Now;
        /// <summary>
        /// Each sensor object stays null unless Main finds it, and the matching found flag guards
        /// every later use of it.
        /// </summary>
        private static Accelerometer _accelerometer = null;
        private static Gyrometer _gyrometer = null;
        private static Magnetometer _magnetometer = null;
        private static Compass _compass = null;
        private static OrientationSensor _orientation = null;
        private static LightSensor _lightsensor = null;
        private static CustomSensor _secondaryaccelerometer = null;
        /// <summary>
        /// The vendor-defined type id used both for the custom sensor device selector and for
        /// DeviceAccessInformation.CreateFromDeviceClassId in Main.
        /// </summary>
        private static Guid GUIDCustomSensorDeviceVendorDefinedTypeID = new Guid("78ebbf02-9b2d-49e6-92e6-09b6b9454e4f");

        /// <summary>
        /// These initializers run when the type loads. Main builds a new selector and watcher
        /// before it attaches Added and calls Start, so these first values are replaced.
        /// </summary>
        private static string customSensorSelector = CustomSensor.GetDeviceSelector(Program.GUIDCustomSensorDeviceVendorDefinedTypeID);
        private static DeviceWatcher watcher = DeviceInformation.CreateWatcher(customSensorSelector);
        /// <summary>
        /// Created only on the secondary accelerometer path in Main; its AccessChanged event is
        /// routed to OnAccessChanged.
        /// </summary>
        private static DeviceAccessInformation deviceAccessInformation;



        private Stopwatch sw = Stopwatch.StartNew();
        /// <summary>
        /// Running tally of readings from all handlers. It is incremented together with the budget
        /// decrement, under syncLockCnt.
        /// </summary>
        private static int count = 0;
        /// <summary>
        /// syncLock serializes writes to dumpFile. syncLockCnt guards noofsample and count. No
        /// handler ever holds both locks at once.
        /// </summary>
        private static object syncLock = new object();
        private static object syncLockCnt = new object();

        // File to store the details of sensors
        private static FileStream dumpFile;

        // select sensor for factory testing
        private static bool accfound = false, gyrfound = false, magfound = false, orifound = false, srafound = false, alsfound = false;
        /// <summary>
        /// Each is 1 until the first reading after the 50-reading skip is stored as that sensor's
        /// reference.
        /// </summary>
        private static int accelFirst = 1, gyroFirst = 1, magFirst = 1, compassFirst = 1;
        
        /// <summary>
        /// Readings received per sensor. In the accel, gyro, mag and compass factory paths the
        /// first 50 are skipped, so reading 51 becomes the reference.
        /// </summary>
        private static int accelDataCount = 0;
        private static int gyroDataCount = 0;
        private static int magDataCount = 0;
        private static int compassDataCount = 0;
        private static int sraDataCount = 0;
        private static int alsDataCount = 0;

        /// <summary>
        /// Each counts readings seen while that sensor's pass flag is false. Once a non-zero
        /// reading has been seen and the count goes above 100, the pass flag is restored and the
        /// count goes back to 0.
        /// </summary>
        private static int accelLastFailCount = 0;
        private static int gyroLastFailCount = 0;
        private static int magLastFailCount = 0;
        private static int compassLastFailCount = 0;
        /// <summary>
        /// Counts light readings at or above LuxLevel. They need not be consecutive. -l resets this
        /// to 0.
        /// </summary>
        private static int alsPassCount = 0;
        /// <summary>
        /// Final results printed by Main. Each starts false and only its own handler changes it.
        /// </summary>
        private static bool accelPass = false, gyroPass = false, magPass = false, compassPass = false, sraPass = false, alsPass = false;
        /// <summary>
        /// Minimum lux for the light check. -l replaces it when it is followed by a number.
        /// </summary>
        private static int LuxLevel = 50;
        /// <summary>
        /// Reference readings for the factory check, stored as absolute values rounded to 3
        /// decimals, so a sign flip on an axis alone does not count as a change.
        /// </summary>
        private static double accelX = 0; 
        private static double accelY = 0; 
        private static double accelZ = 0; 

        private static double gyroX = 0;
        private static double gyroY = 0; 
        private static double gyroZ = 0; 

        private static double magX = 0; 
        private static double magY = 0;
        private static double magZ = 0; 

        /// <summary>
        /// Reference heading for the compass check. It is set from the first reading after the skip
        /// and never moved afterwards.
        /// </summary>
        private static double compassNorth = 0; 
        /// <summary>
        /// Set only when the compass lookup succeeded under -f or -p, so it also gates the final
        /// compass result.
        /// </summary>
        private static bool compassfound = false;


        /// <summary>
        /// Each is set by its own flag (-a, -g, -m, -p, -l). Each one turns on that sensor's lookup
        /// and factory check without -f.
        /// </summary>
        private static int enableAccelFactory = 0, enableGyroFactory = 0, enableMagFactory = 0, enableCompassFactory = 0, enableALSFactory = 0;

        /// <summary>
        /// -s widens these three limits to 1, 1 and 90.
        /// </summary>
        private static double AccelDeltaRange = 0.03; // define accuracy/delta rane for accelerometer
        private static double GyroDeltaRange = 0.03; // define accuracy/delta range for gyrometer
        private static int CompassDeltaRange = 5;    // define accuracy/delta range for compass
        private static bool AccelNonZeroFound = false; // flag to find non zero sample
        private static bool GyroNonZeroFound = false; // flag to find non zero sample
        private static bool MagNonZeroFound = false; // flag to find non zero sample
        private static bool CompassNonZeroFound = false; // flag to find non zero sample
        /// <summary>
        /// Set by -r. It requests the secondary accelerometer lookup and its final status line
        /// without -f.
        /// </summary>
        private static int enableSecondaryAccelFactory = 0;
        /// <summary>
        /// 1 means the budget is derived from the sensors found: 200 to start plus 200 per sensor.
        /// -n and -c set it to 0 so their own value is used as the budget.
        /// </summary>
        private static int dynamicSampleCount = 1;
        /// <summary>
        /// Holds the DirectionalAccuracy of the latest factory magnetometer reading after the
        /// reference. It stays Unknown if no such reading arrived.
        /// </summary>
        private static MagnetometerAccuracy eMagAccuracy = MagnetometerAccuracy.Unknown;


        /// <summary>
        /// FileMode.Create truncates an existing file. All writes go through syncLock, because
        /// several sensor threads share dumpFile.
        /// </summary>
        private static void initializeFile(string file)
        {

            // Main calls this only after the target directory has passed its existence check. The
            // stream stays open for the whole run and is closed at the end of Main when Fileflag
            // is 1.
            dumpFile = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.Write);
 

        }

        /// <summary>
        /// Accelerometer handler. In factory mode (-f or -a) it compares each reading with a stored
        /// reference and keeps accelPass. Otherwise it streams one text line per reading to the
        /// console, or to the file when -d was given.
        /// </summary>
        private static void AccelerometerOnReadingChanged(Accelerometer sender, AccelerometerReadingChangedEventArgs accelData)
        {
            // Mark Sample Completed
            double x1 = 0, x2 = 0, x3 = 0, x4 = 0, x5 = 0, x6 = 0;
            // Every handler decrements the same budget under the same lock, so Main's stop
            // condition counts readings from all sensors together.
            lock (syncLockCnt)
            {
                noofsample--;
                count++;
            }
            accelDataCount++;

            // Enable factory testing 
            if ((factoryTest == 1) || (enableAccelFactory == 1))
            {
                /* First few samples from the Driver were garbedge, looks like time is required to stabilize, therefore skipping those samples */
                if (accelDataCount > 50)
                {
                    // Capture Accel 1st sample
                    if (accelFirst == 1)
                    {
                        // Reading 51 becomes the reference, and accelPass starts true before any
                        // comparison has been made.
                        accelX = Math.Round(Math.Abs(accelData.Reading.AccelerationX), 3);
                        accelY = Math.Round(Math.Abs(accelData.Reading.AccelerationY), 3);
                        accelZ = Math.Round(Math.Abs(accelData.Reading.AccelerationZ), 3);
                        accelFirst = 0;
                        accelPass = true;
                        if (verboseOut == 1) Console.WriteLine("First Sample accel X:" + accelX + ", accel Y:" + accelY + ", accel Z:" + accelZ);
                        if (Fileflag == 1)
                        {
                            Byte[] buf = System.Text.Encoding.Default.GetBytes("First Sample accel X:" + accelX.ToString() + ", accel Y:" + accelY.ToString() + ", accel Z:" + accelZ.ToString() + "\n");
                            lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                        }
                    }
                    else
                    {
                        // Later readings are reduced the same way as the reference, as absolute
                        // values rounded to 3 decimals, so both sides of the comparison are on one
                        // scale.
                        x1 = Math.Round(Math.Abs(accelData.Reading.AccelerationX), 3);
                        x2 = Math.Round(Math.Abs(accelData.Reading.AccelerationY), 3);
                        x3 = Math.Round(Math.Abs(accelData.Reading.AccelerationZ), 3);

                        if (verboseOut == 1)
                            Console.WriteLine("Sample" + " accel X:" + x1 + ", accel Y:" + x2 + ", accel Z:" + x3);
                        // Records the first reading with any non-zero axis. Recovery below depends
                        // on this flag, and so does the gyro handler's -s check.
                        if (AccelNonZeroFound == false)
                        {
                            if ((x1 != 0) || (x2 != 0) || (x3 != 0))
                            {
                                AccelNonZeroFound = true;
                                if (Fileflag == 1)
                                {
                                    Byte[] buf = System.Text.Encoding.Default.GetBytes("aAcel Non Zero Found: " + accelDataCount + " X:" + x1 + ", Y:" + x2 + ", Z:" + x3 + "\n");
                                    lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                                }
                            }
                        }

                        if ((Fileflag == 1) && (verboseOutAllData == 1))
                        {
                            Byte[] buf = System.Text.Encoding.Default.GetBytes("Accel Count: " + accelDataCount + " X:" + x1 + ", Y:" + x2 + ", Z:" + x3 + "\n");
                            lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                        }

                        // Example: reference (0.012, 0.998, 0.020) and current (0.015, 0.950,
                        // 0.021) give deltas (0.003, 0.048, 0.001). Y exceeds the default limit of
                        // 0.03, so the reading fails.
                        x4 = Math.Round(Math.Abs(x1 - accelX), 3);
                        x5 = Math.Round(Math.Abs(x2 - accelY), 3);
                        x6 = Math.Round(Math.Abs(x3 - accelZ), 3);

                        if ((x4 > AccelDeltaRange) || (x5 > AccelDeltaRange) || (x6 > AccelDeltaRange))
                        {
                            accelPass = false;
                            if (verboseOut == 1)
                            {
                                Console.WriteLine("Accel Failed Case: Prev Sample X:" + accelX + ", Y:" + accelY + ", Z:" + accelZ + ",");
                                Console.WriteLine("             Curr Sample X:" + x1 + ", Y:" + x2 + ", Z:" + x3 + ",");
                                Console.WriteLine("             Delta X:" + x4 + " Y:" + x5 + " Z:" + x6);

                            }
                            if (Fileflag == 1)
                            {
                                Byte[] buf = System.Text.Encoding.Default.GetBytes("Accel Failed Case: Prev Sample X:" + accelX.ToString() + ", Y:" + accelY.ToString() + ", Z:" + accelZ.ToString() + "\n");
                                Byte[] buf1 = System.Text.Encoding.Default.GetBytes("             Curr Sample X:" + x1 + ", Y:" + x2 + ", Z:" + x3 + "\n");
                                Byte[] buf2 = System.Text.Encoding.Default.GetBytes("             Delta X:" + x4 + " Y:" + x5 + " Z:" + x6 + "\n");
                                lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); dumpFile.Write(buf1, 0, buf1.Length); dumpFile.Write(buf2, 0, buf2.Length); }
                            }
                            // The reference moves only on a failing reading. While readings stay
                            // within range they are all compared with the same older reference, so
                            // slow drift adds up until one axis crosses the limit.
                            accelX = x1; accelY = x2; accelZ = x3; // add this. it will allow to use new sensor reading
                        }

                        // An all-zero reading fails even when its deltas are within range. The
                        // zero reading then becomes the reference.
                        if ((x1 == 0) && (x2 == 0) && (x3 == 0))
                        {
                            accelPass = false;
                            accelX = x1; accelY = x2; accelZ = x3; // again add this in case sensor reading is 0 this will allow to use new sensor reading
                        }
                        // Nothing but the recovery below and the -s branch sets accelPass back to
                        // true. So this counts every reading since the failure.
                        if (accelPass == false)
                            accelLastFailCount++;
                        // Example: after a failure, with a non-zero reading seen earlier, the
                        // 101st failing reading restores accelPass and resets the count to 0.
                        if ((AccelNonZeroFound == true) && (accelLastFailCount > 100))
                        {
                            accelPass = true;
                            Console.WriteLine("Accel pass 2");
                            accelLastFailCount = 0;
                        }

                        // With -s, a failing reading that is not all zero passes at once, while an
                        // all-zero reading keeps the sensor failing.
                        if (factorySensorTest == 1)
                        {
                            if (accelPass == false)
                            {
                                if ((x1 == 0) && (x2 == 0) && (x3 == 0))
                                {
                                    // Sitll Zero.. Sensor Data is zero find new sensor reading
                                    accelPass = false;
                                    return;
                                }
                                else
                                {
                                    // Got sensor reading data done... 
                                    accelPass = true;
                                    Console.WriteLine("Accel pass 3");
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Streaming path, used when neither -f nor -a is set, for example under -c.
                if (Fileflag == 0)
                {
                    // Line format: a dot, the consumer index as an integer, a space, elapsed
                    // milliseconds since starttime, then X, Y and Z rounded to 4 decimals. -c
                    // selects the raw index instead of the plain one.
                    Console.WriteLine("." + (int)(calibration == 0 ? mhSensorConsumerIndex_e.ACCEL_IDX : mhSensorConsumerIndex_e.RAW_ACCEL_IDX) + " " + (DateTime.Now - starttime).TotalMilliseconds + ", " + Math.Round(accelData.Reading.AccelerationX, 4) + ", " + Math.Round(accelData.Reading.AccelerationY, 4) + ", " + Math.Round(accelData.Reading.AccelerationZ, 4));
                    return;
                }
                else
                {
                    // Same line as the console form, ending in a newline and written under
                    // syncLock.
                    Byte[] buf = System.Text.Encoding.Default.GetBytes("." + (int)(calibration == 0 ? mhSensorConsumerIndex_e.ACCEL_IDX : mhSensorConsumerIndex_e.RAW_ACCEL_IDX) + " " + (DateTime.Now - starttime).TotalMilliseconds + ", " + Math.Round(accelData.Reading.AccelerationX, 4) + ", " + Math.Round(accelData.Reading.AccelerationY, 4) + ", " + Math.Round(accelData.Reading.AccelerationZ, 4) + "\n");
                    lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                }
            }

        }
        /// <summary>
        /// Handler for a change in device access to the secondary accelerometer.
        /// </summary>
        private static async void OnAccessChanged(DeviceAccessInformation sender, DeviceAccessChangedEventArgs e)
        {
            // Runs when access to the vendor-defined sensor class changes. It does not resubscribe
            // anything.
            Console.WriteLine("OnAccessChanged Called");
            // Any status other than Allowed drops the stored secondary sensor. Main's detach step
            // checks for null because this can happen while readings are still coming in.
            if (e.Status != DeviceAccessStatus.Allowed)
            {
                Console.WriteLine("Custom sensor access denied");
                _secondaryaccelerometer = null;
                return;
            }

            // The null-conditional gives null when no sensor is stored, so nothing is printed in
            // that case.
            CustomSensorReading reading = _secondaryaccelerometer?.GetCurrentReading();
            if (reading != null)
            {
                // Each property is printed at width 5 with two decimals.
                Console.WriteLine("{0,5:0.00}", reading.Properties[CustomField1]);
                Console.WriteLine("{0,5:0.00}", reading.Properties[CustomField2]);
                Console.WriteLine("{0,5:0.00}", reading.Properties[CustomField3]);
                Console.WriteLine("{0,5:0.00}", reading.Properties[CustomField4]);
                Console.WriteLine("{0,5:0.00}", reading.Properties[CustomField5]);
            }
        }

        /// <summary>
        /// Secondary accelerometer handler. It counts the reading against the shared budget and
        /// latches sraPass. Even under -c it writes nothing apart from the verbose outputs.
        /// </summary>
        private static void CustomSensorReadingChanged(CustomSensor sender, CustomSensorReadingChangedEventArgs customData)
        {
            double accel_data_x;
            double accel_data_y;
            double accel_data_z;


            CustomSensorReading readingData = customData.Reading;


            lock (syncLockCnt)
            {
                noofsample--;
                count++;
            }
            sraDataCount++;

            // Angle and mode go through their text form to an int, so a property whose text is not
            // an integer throws FormatException inside the handler.
            int sra_angle = Convert.ToInt32(readingData.Properties[CustomField1].ToString());
            int sra_mode = Convert.ToInt32(readingData.Properties[CustomField2].ToString());
            accel_data_x = Convert.ToDouble(readingData.Properties[CustomField3]);
            accel_data_y = Convert.ToDouble(readingData.Properties[CustomField4]);
            accel_data_z = Convert.ToDouble(readingData.Properties[CustomField5]);
            // sraPass only ever turns true and is never reset. Example: axes (0, 0, 0) with mode 1
            // still pass, while all four at zero leave it unchanged.
            if (accel_data_x != 0 || accel_data_y != 0 || accel_data_z != 0 || sra_mode != 0)
                sraPass = true;
            if (verboseOut == 1)
                Console.WriteLine("SRA X:" + accel_data_x + " Y:" + accel_data_y + " Z:" + accel_data_z + " A:" + sra_angle + " M:" + sra_mode);
            // With -d and -w, a per-reading line is written; unlike the other handlers, there is
            // no first-sample or failure record.
            if ((Fileflag == 1) && (verboseOutAllData == 1))
            {
                Byte[] buf = System.Text.Encoding.Default.GetBytes("SRA Count" + sraDataCount + " X:" + accel_data_x + ", Y:" + accel_data_y + ", Z:" + accel_data_z + ", A:" +  sra_angle +"\n");
                lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
            }
        }
        /// <summary>
        /// Added handler for the device watcher. It opens the custom sensor by id and prints its
        /// current reading.
        /// </summary>
        public static async void OnCustomSensorAdded(DeviceWatcher watcher, DeviceInformation customSensorDevice)
        {
            try
            {
                Console.WriteLine("Secondary Accelerometer Found");
                // Main reads this field once, right after a 500 ms sleep. A sensor that arrives
                // later is never subscribed. Each Added event overwrites the field, so the last
                // one to complete wins.
                _secondaryaccelerometer = await CustomSensor.FromIdAsync(customSensorDevice.Id);
                if (_secondaryaccelerometer != null)
                {
                    CustomSensorReading reading = _secondaryaccelerometer.GetCurrentReading();
                    Console.WriteLine("Angle :" + reading.Properties[CustomField1]);
                    Console.WriteLine("Mode  :" + reading.Properties[CustomField2]);
                    Console.WriteLine("SRA X :" + reading.Properties[CustomField3]);
                    Console.WriteLine("SRA Y : " + reading.Properties[CustomField4]);
                    Console.WriteLine("SRA Z :" + reading.Properties[CustomField5]);
                }
                else
                {
                    Console.WriteLine("On OnCustomSensorAdded sensor Null");
                }

            }
            catch (Exception)
            {
                // When FromIdAsync throws, the assignment above does not happen, so the field
                // keeps its earlier value.
                Console.WriteLine("Failed to get Custom Sensor");
                return;
            }


        }
        /// <summary>
        /// Gyrometer handler. It uses the same skip-and-compare scheme as the accelerometer, but
        /// its reference follows every reading and its first reading passes only when it is
        /// non-zero.
        /// </summary>
        private static void GyrometerOnReadingChanged(Gyrometer sender, GyrometerReadingChangedEventArgs gyroData)
        {
            // Mark Sample Completed
            double x1=0, x2=0, x3=0, x4=0, x5=0, x6=0;
            lock (syncLockCnt)
            {
                noofsample--;
                count++;
            }
            gyroDataCount++;
            if ((factoryTest == 1) || (enableGyroFactory == 1))
            {
                /* First few samples from the Driver were garbedge, looks like time is required to stabilize, therefore skipping those samples */
                if (gyroDataCount > 50)
                {
                    // Unlike the accelerometer, the reference reading sets gyroPass only when at
                    // least one axis is non-zero.
                    if (gyroFirst == 1)
                    {
                        gyroX = Math.Round(Math.Abs(gyroData.Reading.AngularVelocityX), 3); // Capture Gyro 1st sample
                        gyroY = Math.Round(Math.Abs(gyroData.Reading.AngularVelocityY), 3); // Capture Gyro 1st sample
                        gyroZ = Math.Round(Math.Abs(gyroData.Reading.AngularVelocityZ), 3); // Capture Gyro 1st sample
                        gyroFirst = 0;
                        if ((gyroX != 0) || (gyroY != 0) || (gyroZ != 0))
                            gyroPass = true;
                        if (verboseOut == 1) Console.WriteLine("First Sample gyro X:" + gyroX + ", gyro Y:" + gyroY + ", gyro Z:" + gyroZ);
                        if (Fileflag == 1)
                        {
                            Byte[] buf = System.Text.Encoding.Default.GetBytes("First Sample gyro X:" + gyroX + ", gyro Y:" + gyroY + ", gyro Z:" + gyroZ + "\n");
                            lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                        }
                    }
                    else
                    {
                        // Later readings are again absolute values rounded to 3 decimals, to match
                        // the reference.
                        x1 = Math.Round(Math.Abs(gyroData.Reading.AngularVelocityX), 3);
                        x2 = Math.Round(Math.Abs(gyroData.Reading.AngularVelocityY), 3);
                        x3 = Math.Round(Math.Abs(gyroData.Reading.AngularVelocityZ), 3);

                        if (GyroNonZeroFound == false)
                        {

                            if ((x1 != 0) || (x2 != 0) || (x3 != 0))
                            {
                                GyroNonZeroFound = true;
                                if (Fileflag == 1)
                                {
                                    Byte[] buf = System.Text.Encoding.Default.GetBytes("Gyro Non Zero Found: " + gyroDataCount + " X:" + x1 + ", Y:" + x2 + ", Z:" + x3 + "\n");
                                    lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                                }
                            }
                        }

                        if ((Fileflag == 1) && (verboseOutAllData == 1))
                        {
                            Byte[] buf = System.Text.Encoding.Default.GetBytes("Gyro Count: " + gyroDataCount + " X:" + x1 + ", Y:" + x2 + ", Z:" + x3 + "\n");
                            lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                        }


                        // These deltas are not rounded again, unlike the accelerometer's.
                        x4 = Math.Abs(x1 - gyroX);
                        x5 = Math.Abs(x2 - gyroY);
                        x6 = Math.Abs(x3 - gyroZ);

                        // Example: previous 0.010 and current 0.045 on one axis give 0.035, above
                        // the default 0.03, so the reading fails. Under -s the limit is 1.
                        if ((x4 > GyroDeltaRange) || (x5 > GyroDeltaRange) || (x6 > GyroDeltaRange))
                        {
                            gyroPass = false;
                            if (verboseOut == 1)
                            {
                                Console.WriteLine("Failed Gyro Prev Sample X:" + gyroX + ", Y:" + gyroY + ", Z:" + gyroZ);
                                Console.WriteLine("            Curr Sample X:" + x1 + ", Y:" + x2 + ", Z:" + x3);
                                Console.WriteLine("            Delta X:" + x4 + " Y:" + x5 + " Z:" + x6);
                            }
                            if (Fileflag == 1)
                            {
                                Byte[] buf = System.Text.Encoding.Default.GetBytes("Failed Gyro Prev Sample X:" + gyroX + ", Y:" + gyroY + ", Z:" + gyroZ + "\n");
                                Byte[] buf1 = System.Text.Encoding.Default.GetBytes("            Curr Sample X:" + x1 + ", Y:" + x2 + ", Z:" + x3 + "\n");
                                Byte[] buf2 = System.Text.Encoding.Default.GetBytes("            Delta X:" + x4 + " Y:" + x5 + " Z:" + x6 + "\n");
                                lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); dumpFile.Write(buf1, 0, buf1.Length); dumpFile.Write(buf2, 0, buf2.Length); }
                            }

                        }
                        // The reference moves on every reading, so each check compares two
                        // consecutive readings, not a fixed baseline.
                        gyroX = x1;
                        gyroY = x2;
                        gyroZ = x3;  // add this. it will allow to use new sensor reading

                        // After a failure gyroPass stays false until recovery or -s, so this
                        // counts readings since the failure.
                        if (gyroPass == false)
                            gyroLastFailCount++;
                        // Recovery needs a non-zero gyro reading seen and more than 100 counted
                        // failing readings, then starts the count over.
                        if ((GyroNonZeroFound == true) && (gyroLastFailCount > 100))
                        {
                            gyroPass = true;
                            gyroLastFailCount = 0;
                        }

                        // With -s, a failing gyro passes once any non-zero gyro reading has been
                        // seen. A passing gyro is failed when neither the gyro nor the
                        // accelerometer has reported a non-zero reading yet.
                        if (factorySensorTest == 1)
                        {
                            if ((GyroNonZeroFound == true) && (gyroPass == false))
                            {
                                gyroPass = true;
                                return;
                            }
                            if ((GyroNonZeroFound == false) && (AccelNonZeroFound == false) && (gyroPass == true))
                            {
                                gyroPass = false;
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                // Streaming line in the same layout as the accelerometer's, but with unrounded
                // angular velocity values.
                if (Fileflag == 0)
                {
                    Console.WriteLine("." + (int)(calibration == 0 ? mhSensorConsumerIndex_e.GYRO_IDX : mhSensorConsumerIndex_e.RAW_GYRO_IDX) + " " + (DateTime.Now - starttime).TotalMilliseconds + ", " + gyroData.Reading.AngularVelocityX + ", " + gyroData.Reading.AngularVelocityY + ", " + gyroData.Reading.AngularVelocityZ);
                    return;
                }
                else
                {
                    Byte[] buf = System.Text.Encoding.Default.GetBytes("." + (int)(calibration == 0 ? mhSensorConsumerIndex_e.GYRO_IDX : mhSensorConsumerIndex_e.RAW_GYRO_IDX) + " " + (DateTime.Now - starttime).TotalMilliseconds + ", " + gyroData.Reading.AngularVelocityX + ", " + gyroData.Reading.AngularVelocityY + ", " + gyroData.Reading.AngularVelocityZ + "\n");
                    lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                }
            }

        }

        /// <summary>
        /// Light sensor handler. In factory mode (-f or -l) it counts readings that reach LuxLevel.
        /// Outside factory mode it only counts the reading against the budget.
        /// </summary>
        private static void LightSensorOnReadingChanged(LightSensor sender, LightSensorReadingChangedEventArgs alsData)
        {
            double alsLevel;
            lock (syncLockCnt)
            {
                noofsample--;
                count++;
            }
            alsDataCount++;

            {
                // No readings are skipped here, unlike the motion sensors, so the first reading
                // already counts.
                if ((factoryTest == 1) || (enableALSFactory == 1))
                {
                    alsLevel = Math.Round(Math.Abs(alsData.Reading.IlluminanceInLux), 3);
                    // Example with LuxLevel 50: 49.9 lux is not counted, and 50 lux is counted.
                    if (alsLevel >= LuxLevel)
                        alsPassCount++;

                    if (verboseOut == 1)
                        Console.WriteLine("Sample number: " + alsDataCount + " IlluminanceInLux: " + alsLevel + "\n");
                    if (Fileflag == 1)
                    {
                        Byte[] buf = System.Text.Encoding.Default.GetBytes("Sample number: " + alsDataCount + " IlluminanceInLux: " + alsLevel + "\n");
                        lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                    }
                    // Pass needs 100 qualifying readings in total, not in a row. Once set, it is
                    // never cleared during the run.
                    if (alsPassCount >= 100)
                        alsPass = true;
                    // The summary is printed only when the shared budget reads exactly 1 at this
                    // point, using this reading's lux value.
                    if (noofsample == 1)
                    {
                        Console.WriteLine("ALS LUX value " + alsLevel + ((alsPass == true) ? " >= " : " < ") + LuxLevel + " Mimimum LUX Level");
                    }
                }
            }
        }
        /// <summary>
        /// Magnetometer handler. Its factory check fails only on repeated all-zero field readings,
        /// and it also records the directional accuracy.
        /// </summary>
        private static void MagnetometerOnReadingChanged(Magnetometer sender, MagnetometerReadingChangedEventArgs magData)
        {
            // Mark Sample Completed
            double x1 = 0, x2 = 0, x3 = 0, x4 = 0, x5 = 0, x6 = 0;
            lock (syncLockCnt)
            {
                noofsample--;
                count++;
            }
            magDataCount++;

            if ((factoryTest == 1) || (enableMagFactory == 1))
            {
                /* First few samples from the Driver were garbedge, looks like time is required to stabilize, therefore skipping those samples */
                if (magDataCount > 50)
                {
                    if (magFirst == 1)
                    {
                        magX = Math.Round(Math.Abs(magData.Reading.MagneticFieldX), 3); // Capture Mag 1st sample
                        magY = Math.Round(Math.Abs(magData.Reading.MagneticFieldY), 3); // Capture Mag 1st sample
                        magZ = Math.Round(Math.Abs(magData.Reading.MagneticFieldZ), 3); // Capture Mag 1st sample
                        magFirst = 0;
                        // The reference reading passes without any value check.
                        magPass = true;
                        if (verboseOut == 1) Console.WriteLine("First Sample mag X:" + magX + ", mag Y:" + magY + ", mag Z:" + magZ);
                        if (Fileflag == 1)
                        {
                            Byte[] buf = System.Text.Encoding.Default.GetBytes("First Sample mag X:" + magX + ", mag Y:" + magY + ", mag Z:" + magZ + "\n");
                            lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                        }
                    }
                    else
                    {
                        x1 = Math.Round(Math.Abs(magData.Reading.MagneticFieldX), 3);
                        x2 = Math.Round(Math.Abs(magData.Reading.MagneticFieldY), 3);
                        x3 = Math.Round(Math.Abs(magData.Reading.MagneticFieldZ), 3);
                        // Kept for the final "Mag Accuracy" line that Main prints.
                        eMagAccuracy = magData.Reading.DirectionalAccuracy;

                        if (MagNonZeroFound == false)
                        {
                            if ((x1 != 0) || (x2 != 0) || (x3 != 0))
                            {
                                MagNonZeroFound = true;
                                if (Fileflag == 1)
                                {
                                    Byte[] buf = System.Text.Encoding.Default.GetBytes("Mag Non Zero Found: " + magDataCount + " X:" + x1 + ", Y:" + x2 + ", Z:" + x3 + "\n");
                                    lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                                }
                            }
                        }

                        if ((Fileflag == 1) && (verboseOutAllData == 1))
                        {
                            Byte[] buf = System.Text.Encoding.Default.GetBytes("Mag Count " + magDataCount + " X:" + x1 + ", Y:" + x2 + ", Z:" + x3 + "\n");
                            lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                        }

                        x4 = Math.Abs(x1 - magX);
                        x5 = Math.Abs(x2 - magY);
                        x6 = Math.Abs(x3 - magZ);

                        // Failure needs the current reading and the reference to both be all zero.
                        // Example: reference (12.3, 4.1, 40.2) then (0, 0, 0) does not fail, but
                        // that zero reading becomes the reference, so a second zero reading fails.
                        if ((x4 == 0) && (x5 == 0) && (x6 == 0) && (x1 == 0) && (x2 == 0) && (x3 == 0))
                        {
                            magPass = false;
                            if (verboseOut == 1)
                            {
                                Console.WriteLine("Failed Mag Prev Sample X:" + magX + ", Y:" + magY + ", Z:" + magZ);
                                Console.WriteLine("          Curr Sample X:" + x1 + ", Y:" + x2 + ", Z:" + x3);
                                Console.WriteLine("          Delta X:" + x4 + " Y:" + x5 + " Z:" + x6);
                            }
                            if (Fileflag == 1)
                            {
                                Byte[] buf = System.Text.Encoding.Default.GetBytes("Failed Mag Prev Sample X:" + magX + ", Y:" + magY + ", Z:" + magZ + "\n");
                                Byte[] buf1 = System.Text.Encoding.Default.GetBytes("           Curr Sample X:" + x1 + ", Y:" + x2 + ", Z:" + x3 + "\n");
                                Byte[] buf2 = System.Text.Encoding.Default.GetBytes("           Delta X:" + x4 + " Y:" + x5 + " Z:" + x6 + "\n");
                                lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); dumpFile.Write(buf1, 0, buf1.Length); dumpFile.Write(buf2, 0, buf2.Length); }
                            }

                        }
                        // The reference follows every reading, as in the gyro handler.
                        magX = x1;
                        magY = x2;
                        magZ = x3;  // add this. it will allow to use new sensor reading
                        if (magPass == false)
                            magLastFailCount++;
                        // Same recovery rule as the other motion sensors: a non-zero reading seen
                        // earlier, then more than 100 counted failing readings.
                        if ((MagNonZeroFound == true) && (magLastFailCount > 100))
                        {
                            magPass = true;
                            magLastFailCount = 0;
                            return;
                        }
                    }
                }
            }
            else
            {
                if (Fileflag == 0)
                {
                    // Streaming line with the field values followed by the DirectionalAccuracy
                    // name.
                    Console.WriteLine("." + (int)(calibration == 0 ? mhSensorConsumerIndex_e.MAG_IDX : mhSensorConsumerIndex_e.RAW_MAG_IDX) + " " + (DateTime.Now - starttime).TotalMilliseconds + ", " + magData.Reading.MagneticFieldX + ", " + magData.Reading.MagneticFieldY + ", " + magData.Reading.MagneticFieldZ + ", " + magData.Reading.DirectionalAccuracy);
                    return;
                }
                else
                {
                    Byte[] buf = System.Text.Encoding.Default.GetBytes("." + (int)(calibration == 0 ? mhSensorConsumerIndex_e.MAG_IDX : mhSensorConsumerIndex_e.RAW_MAG_IDX) + " " + (DateTime.Now - starttime).TotalMilliseconds + ", " + magData.Reading.MagneticFieldX + ", " + magData.Reading.MagneticFieldY + ", " + magData.Reading.MagneticFieldZ + ", " + magData.Reading.DirectionalAccuracy + "\n");
                    lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                }
            }

        }

        /// <summary>
        /// Orientation handler. It has no factory check; it counts the reading and streams the
        /// quaternion.
        /// </summary>
        private static void OrientationOnReadingChanged(OrientationSensor sender, OrientationSensorReadingChangedEventArgs _ori)
        {
            lock (syncLockCnt)
            {
                noofsample--;
                count++;
            }
            // The index is chosen by calibration. W is appended only when calibration is 0, so the
            // line then has four values.
            if (Fileflag == 0)
            {
                Console.WriteLine("." + (int)(calibration == 0 ? mhSensorConsumerIndex_e.ROT_VECTOR_IDX : mhSensorConsumerIndex_e.RAW_SRA_IDX) + " " + (DateTime.Now - starttime).TotalMilliseconds + ", " + _ori.Reading.Quaternion.X + ", " + _ori.Reading.Quaternion.Y + ", " + _ori.Reading.Quaternion.Z + ((calibration == 0) ? ", " + _ori.Reading.Quaternion.W : ""));
                return;
            }
            else
            {
                Byte[] buf = System.Text.Encoding.Default.GetBytes("." + (int)(calibration == 0 ? mhSensorConsumerIndex_e.ROT_VECTOR_IDX : mhSensorConsumerIndex_e.RAW_SRA_IDX) + " " + (DateTime.Now - starttime).TotalMilliseconds + ", " + _ori.Reading.Quaternion.X + ", " + _ori.Reading.Quaternion.Y + ", " + _ori.Reading.Quaternion.Z + ((calibration == 0) ? ", " + _ori.Reading.Quaternion.W : "") + "\n");
                lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
            }


        }
        /// <summary>
        /// Compass handler. It checks each heading against a fixed reference, with wrap-around at
        /// 360.
        /// </summary>
        private static void CompassOnReadingChanged(Compass sender, CompassReadingChangedEventArgs compassData)
        {
            double data1, data2;
            lock (syncLockCnt)
            {
                noofsample--;
                count++;
            }
            compassDataCount++;

            if ((factoryTest == 1) || (enableCompassFactory == 1))
            {
                /* First few samples from the Driver were garbedge, looks like time is required to stabilize, therefore skipping those samples */
                if (compassDataCount > 50)
                {
                    if (compassFirst == 1)
                    {
                        // The reference is the absolute heading rounded to 3 decimals. It is never
                        // updated afterwards.
                        compassNorth = Math.Round(Math.Abs(compassData.Reading.HeadingMagneticNorth), 3);
                        compassFirst = 0;
                        compassPass = true;
                        // A zero first heading leaves this flag false, and Main then reports the
                        // compass as Fail on the console.
                        if (CompassNonZeroFound == false)
                        {
                            if (compassNorth != 0)
                                CompassNonZeroFound = true;
                        }
                        if (verboseOut == 1) Console.WriteLine("First Sample compass Mag North:" + compassNorth);
                        if (Fileflag == 1)
                        {
                            Byte[] buf = System.Text.Encoding.Default.GetBytes("First Sample compass Mag North:" + compassNorth + "\n");
                            lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                        }

                    }
                    else
                    {
                        // Each later heading is reduced the same way as the reference.
                        data1 = Math.Round(Math.Abs(compassData.Reading.HeadingMagneticNorth), 3);
                        if (CompassNonZeroFound == false)
                        {
                            if (data1 != 0)
                                CompassNonZeroFound = true;
                        }

                        // Headings wrap around at 360: headings of 359 and 1 give a delta of 2.
                        data2 = Math.Abs(data1 - compassNorth);
                        if (data2 > 180) data2 = 360 - data2;

                        if ((Fileflag == 1) && (verboseOutAllData == 1))
                        {
                            Byte[] buf = System.Text.Encoding.Default.GetBytes("Compass Count: " + compassDataCount + " compass Mag North:" + data1 + "\n");
                            lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                        }

                        // Example: reference 10 and current 17 give 7, above the default limit of
                        // 5, so the reading fails. Reference 358 and current 2 give 356, folded to
                        // 4, which passes. Under -s the limit is 90.
                        if (data2 > CompassDeltaRange)
                        {
                            compassPass = false;
                            if (verboseOut == 1)
                            {
                                Console.WriteLine("Failed Compass Prev Sample compass Mag North:" + compassNorth);
                                Console.WriteLine("              Curr Sample compass Mag North:" + data1 + " Delta Angle:" + data2);
                            }
                            if (Fileflag == 1)
                            {
                                Byte[] buf = System.Text.Encoding.Default.GetBytes("Failed Compass Prev Sample compass Mag North:" + compassNorth + "\n");
                                Byte[] buf1 = System.Text.Encoding.Default.GetBytes("              Curr Sample compass Mag North:" + data1 + " Delta Angle :" + data2 + "\n");
                                lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); dumpFile.Write(buf1, 0, buf1.Length); }
                            }
                        }
                        // Because the reference never moves, a compass that settles on a new
                        // heading keeps failing until recovery.
                        if (compassPass == false)
                            compassLastFailCount++;
                        // Same recovery rule as the other sensors: a non-zero heading seen
                        // earlier, then more than 100 counted failing readings.
                        if ((CompassNonZeroFound == true) && (compassLastFailCount > 100))
                        {
                            compassPass = true;
                            compassLastFailCount = 0;
                            return;
                        }
                    }
                }
            }
            else
            {
                if (Fileflag == 0)
                {
                    Console.WriteLine("." + (32) + " " + (DateTime.Now - starttime).TotalMilliseconds + ", " + compassData.Reading.HeadingTrueNorth + ", " + ", " + compassData.Reading.HeadingAccuracy);
                    return;
                }
                else
                {
                    Byte[] buf = System.Text.Encoding.Default.GetBytes("." + (204) + " " + (DateTime.Now - starttime).TotalMilliseconds + ", " + compassData.Reading.HeadingTrueNorth + ", " + ", " + compassData.Reading.HeadingAccuracy + "\n");
                    lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                }
            }
        }
        public static void printVersion()
        {
            // Reads the file version from the running assembly's file on disk.
            string version = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;

            Console.WriteLine("");
            Console.WriteLine("Application Version: " + version);
        }
        static void printhelp()
        {
            // Main prints this for every rejected argument, and -h reaches it by throwing
            // ArgumentException into the same catch.
            Console.WriteLine("Usage: jalrinor ");
            Console.WriteLine("    -d <filename.txt> : dump to file. [provide absolute path] ");
            Console.WriteLine("        -w : Verbose output dump all data to file[work only with - d]");
            Console.WriteLine("    -n : No of samples");
            Console.WriteLine("    -f : Validate sensor data for factory testing: Accel,Gyro,Mag,Compas");
            Console.WriteLine("    -a : Validate sensor data for factory testing: Accel only");
            Console.WriteLine("    -g : Validate sensor data for factory testing: Gyro only");
            Console.WriteLine("    -m : Validate sensor data for factory testing: Mag only");
            Console.WriteLine("    -l <Minimum Lux level> : Validate sensor data for factory testing: ALS only");
            Console.WriteLine("    -p : Validate sensor data for factory testing: Compas only");
            Console.WriteLine("    -r : Validate sensor data for factory testing: SRA/Second Accel only");
            Console.WriteLine("    -s : Validate sensor functionality for factory testing [To be used along with -f]");
            Console.WriteLine("    -h : Help");
            Console.WriteLine("    -v : Verbose output");
            Console.WriteLine("  ");
            Console.WriteLine("  ");
            Console.WriteLine("Factory Test Usage:");
            Console.WriteLine("Test condition : The Device Under Test(DUT) will be kept in a stable condition probably on a Table Top with no motion");
            Console.WriteLine("For all sensors: jalrinor.exe - f[optional - v, for verbose output]");
            Console.WriteLine("For single / multiple sensor / s: jalrinor.exe[and / or - a - g - m - p] i.e \"-a -g\" / \"-g -c\"");
            printVersion();
        }
        static void Main(string[] args)
        {

            try
            {
                // Running with no arguments is treated as an argument error, so it only prints
                // help.
                if (args.Length == 0)
                {
                    throw new ArgumentException("Command line Parameter cannot be null", "NullParameter");
                }
                for (int i = 0; i < args.Length; i++)
                {

                    // Only the first two characters of an argument are used, so "-abc" acts as -a.
                    // A lone "-" or an empty argument throws IndexOutOfRangeException, which also
                    // prints help.
                    char[] ch = args[i].ToCharArray();
                    if ((ch[0] == '-'))
                    {
                        switch (ch[1])
                        {
                            case 'd':
                                {
                                    // The file name is the next argument. If it is missing, the
                                    // index goes out of range and help is printed.
                                    string file = args[(++i)];
                                    Fileflag = 1;
                                    // A bare file name has no directory part and fails this check,
                                    // which is why the help asks for an absolute path.
                                    if (!Directory.Exists(Path.GetDirectoryName(file)))
                                    {
                                        throw new ArgumentException("Path is not right", "Invalid path");
                                    }
                                    initializeFile(file);
                                }
                                break;
                            case 'n':
                                sampleloop = 1;
                                dynamicSampleCount = 0;
                                // The budget becomes the given number for all sensors together. A
                                // non-numeric value throws FormatException, which prints help.
                                // Between -n and -c, the one given last sets the budget.
                                noofsample = Convert.ToInt32(args[++i]);
                                break;
                            case 'c':
                                calibration = 1;
                                // Calibration sets a very large budget. Unless -n comes after it,
                                // the run effectively streams until it is stopped. A -n placed
                                // before -c is overridden. Like -n, the budget is not scaled per sensor.
                                dynamicSampleCount = 0;
                                noofsample = 100000; // converted no of sample to high value
                                break;
                            case 'a':
                                enableAccelFactory = 1;
                                sampleloop = 1;
                                break;
                            case 'g':
                                enableGyroFactory = 1;
                                sampleloop = 1;
                                break;
                            case 'r':
                                enableSecondaryAccelFactory = 1;
                                sampleloop = 1;
                                break;
                            case 'm':
                                enableMagFactory = 1;
                                sampleloop = 1;
                                break;
                            case 'p':
                                enableCompassFactory = 1;
                                sampleloop = 1;
                                break;
                            case 'f':
                                factoryTest = 1;
                                sampleloop = 1;
                                break;
                            case 's':
                                factorySensorTest = 1;
                                // -s widens the limits only. It does not turn on any sensor, test
                                // or budget stop by itself.
                                AccelDeltaRange = 1;
                                GyroDeltaRange = 1;
                                CompassDeltaRange = 90;
                                break;
                            case 'v':
                                verboseOut = 1;
                                break;
                            case 'w':
                                verboseOutAllData = 1;
                                break;
                            case 'h':
                                // Throwing here sends control to the ArgumentException catch,
                                // which prints help and returns.
                                throw new ArgumentException("check argrument", "Check usage");
                            case 'l':
                                {
                                    enableALSFactory = 1;
                                    sampleloop = 1;
                                    alsPassCount = 0;
                                    alsPass = false;
                                    // The lux value is optional. "-l 200 -v" sets 200. In "-l -v"
                                    // the index is stepped back so -v is still parsed, and
                                    // LuxLevel stays 50. When -l is the last argument, the default
                                    // also stays.
                                    if (i != (args.Length - 1))
                                    {
                                        if (args[++i].ToCharArray()[0] != '-')
                                            LuxLevel = Convert.ToInt32(args[i]);
                                        else
                                            --i;
                                    }

                                    break;
                                }
                            default:
                                // An unknown option is reported, and parsing continues with the
                                // next argument.
                                Console.WriteLine("Command line arguments are wrong " + ch[0] + ch[1]);
                                break;


                        }
                    }
                    else
                    {
                        // Any argument that does not start with '-', including a stray value, ends
                        // parsing with help.
                        throw new ArgumentException("Invalid argrument", "Check usage");
                    }

                }
            }
            catch (ArgumentException)
            {
                printhelp();
                return;

            }
            catch (FormatException)
            {
                printhelp();
                return;

            }
            catch (IndexOutOfRangeException)
            {
                printhelp();
                return;

            }
            catch (UnauthorizedAccessException)
            {
                // Raised when the file named by -d cannot be opened for writing.
                printhelp();
                return;
            }
            // Without -n or -c, the budget starts at 200, and each sensor found later adds another 200.
            // For example, with accel, gyro and mag found, both counters end at 200 + 3*200 = 800.
            // With -n N, the budget is N for all sensors together and is not scaled per sensor.
            if (dynamicSampleCount == 1)
            {
                // Starting point of the derived budget; each sensor block below adds its share.
                totalNoOfsample = 200;
                noofsample = 200;

            }
            else
            {
                // Example: -n 500 makes both counters 500, shared across however many sensors are
                // found.
                totalNoOfsample = noofsample;
            }

            //Enable async method for sra for all test : factory test 
            if ((factoryTest == 1) || (calibration == 1) || (enableSecondaryAccelFactory == 1))
            {
                // The secondary accelerometer is searched for under -f, -c or -r. The selector and
                // watcher are rebuilt here before use.
                customSensorSelector = CustomSensor.GetDeviceSelector(GUIDCustomSensorDeviceVendorDefinedTypeID);
                watcher = DeviceInformation.CreateWatcher(customSensorSelector);
                // Added is attached before Start so the first device reports are not missed.
                watcher.Added += Program.OnCustomSensorAdded;
                watcher.Start();
                // delay to get the sensor callback
                Thread.Sleep(500);
                // Access changes for the sensor class are routed to OnAccessChanged from here on.
                deviceAccessInformation = DeviceAccessInformation.CreateFromDeviceClassId(GUIDCustomSensorDeviceVendorDefinedTypeID);
                deviceAccessInformation.AccessChanged += OnAccessChanged;
                // Whether the secondary sensor counts as found depends on OnCustomSensorAdded
                // having stored it within the wait above.
                if (_secondaryaccelerometer == null)
                {
                    Console.WriteLine("Second Accelerometer is unavailable.");

                }
                else
                {
                    // A found sensor adds one to the sensor count and, in derived-budget mode,
                    // adds 200 to both counters under the budget lock.
                    srafound = true;
                    noofsensorfound++;
                    if (dynamicSampleCount == 1)
                    {
                        lock (syncLockCnt) { noofsample += 200; totalNoOfsample += 200; }
                    }
                    Console.WriteLine("Second Accelerometer Start.");

                }
            }

            // The accelerometer is requested by -f, -c or -a; the light sensor, gyrometer and
            // magnetometer blocks below follow the same pattern with their own flags.
            if ((factoryTest == 1) || (calibration == 1) || (enableAccelFactory == 1))
            {
                _accelerometer = Accelerometer.GetDefault();

                if (_accelerometer == null)
                {
                    Console.WriteLine("Accelerometer is unavailable.");

                }
                else
                {
                    accfound = true;
                    noofsensorfound++;
                    if (dynamicSampleCount == 1)
                    {
                        lock (syncLockCnt) { noofsample += 200; totalNoOfsample += 200; }
                    }
                    Console.WriteLine("Accelerometer Start.");

                }

            }
            if ((factoryTest == 1) || (calibration == 1) || (enableALSFactory == 1))
            {
                _lightsensor = LightSensor.GetDefault();

                if (_lightsensor == null)
                {
                    Console.WriteLine("LightSensor is unavailable.");

                }
                else
                {
                    alsfound = true;
                    noofsensorfound++;
                    if (dynamicSampleCount == 1)
                    {
                        lock (syncLockCnt) { noofsample += 200; totalNoOfsample += 200; }
                    }
                    Console.WriteLine("LightSensor Start.");

                }

            }
            if ((factoryTest == 1) || (calibration == 1) || (enableGyroFactory == 1))
            {
                _gyrometer = Gyrometer.GetDefault();

                if (_gyrometer == null)
                {
                    Console.WriteLine("Gyrometer is unavailable.");

                }
                else
                {
                    gyrfound = true;
                    noofsensorfound++;
                    if (dynamicSampleCount == 1)
                    {
                        lock (syncLockCnt) { noofsample += 200; totalNoOfsample += 200; }
                    }
                    Console.WriteLine("Gyrometer Start.");

                }
            }

            if ((factoryTest == 1) || (calibration == 1) || (enableMagFactory == 1))
            {
                _magnetometer = Magnetometer.GetDefault();

                if (_magnetometer == null)
                {
                    Console.WriteLine("Magnetometer is unavailable.");

                }
                else
                {
                    magfound = true;
                    noofsensorfound++;
                    if (dynamicSampleCount == 1)
                    {
                        lock (syncLockCnt) { noofsample += 200; totalNoOfsample += 200; }
                    }
                    Console.WriteLine("Magnetometer Start.");

                }

            }
            // The compass is requested only by -f or -p, not by -c. Otherwise, under -c, the
            // orientation sensor is looked up instead.
            if ((factoryTest == 1) || (enableCompassFactory == 1))
            {
                _compass = Compass.GetDefault();

                if (_compass == null)
                {
                    Console.WriteLine("Compass is unavailable.");

                }
                else
                {
                    compassfound = true;
                    noofsensorfound++;
                    if (dynamicSampleCount == 1)
                    {
                        lock (syncLockCnt) { noofsample += 200; totalNoOfsample += 200; }
                    }
                    if (calibration == 1)
                        Console.WriteLine("Default Compasss Start.");
                    else
                        Console.WriteLine("Compass Start.");
                }
            }
            else
            {
                if (calibration == 1)
                {
                    _orientation = OrientationSensor.GetDefault();


                    if (_orientation == null)
                    {
                        Console.WriteLine("The OrientationSensor is unavailable.");
                    }
                    else
                    {
                        orifound = true;
                        noofsensorfound++;
                        if (dynamicSampleCount == 1)
                        {
                            lock (syncLockCnt) { noofsample += 200; totalNoOfsample += 200; }
                        }
                        if (calibration == 1)
                            Console.WriteLine("Screen Rotation Accel Start.");
                        else
                            Console.WriteLine("OrientationSensor Start.");
                    }
                }
            }

            // Reset right before subscribing, so streamed timestamps start near 0.
            starttime = DateTime.Now;
            if (srafound)
            {
                // A 20 ms interval is requested before the handler is attached. Each sensor block
                // below requests the same 20 ms in either of its branches.
                _secondaryaccelerometer.ReportInterval = 20;

                _secondaryaccelerometer.ReadingChanged += new TypedEventHandler<CustomSensor, CustomSensorReadingChangedEventArgs>(CustomSensorReadingChanged);

            }

            if (accfound)
            {
                if ((factoryTest == 1) || (enableAccelFactory == 1))
                {
                    _accelerometer.ReportInterval = 20;
                }
                else
                {
                    _accelerometer.ReportInterval = 20;
                }

                _accelerometer.ReadingChanged += new TypedEventHandler<Accelerometer, AccelerometerReadingChangedEventArgs>(AccelerometerOnReadingChanged);

            }
            if (gyrfound)
            {
                if ((factoryTest == 1) || (enableGyroFactory == 1))
                {
                    _gyrometer.ReportInterval = 20;
                }
                else
                {
                    _gyrometer.ReportInterval = 20;
                }

                _gyrometer.ReadingChanged += new TypedEventHandler<Gyrometer, GyrometerReadingChangedEventArgs>(GyrometerOnReadingChanged);

            }
            if (magfound)
            {
                if ((factoryTest == 1) || (enableMagFactory == 1))
                {
                    _magnetometer.ReportInterval = 20;
                }
                else
                {
                    _magnetometer.ReportInterval = 20;
                }

                _magnetometer.ReadingChanged += new TypedEventHandler<Magnetometer, MagnetometerReadingChangedEventArgs>(MagnetometerOnReadingChanged);

            }
            if (alsfound)
            {
                if ((factoryTest == 1) || (enableALSFactory == 1))
                {
                    _lightsensor.ReportInterval = 20;
                }
                else
                {
                    _lightsensor.ReportInterval = 20;
                }

                _lightsensor.ReadingChanged += new TypedEventHandler<LightSensor, LightSensorReadingChangedEventArgs>(LightSensorOnReadingChanged);

            }
            // Exactly one of compass or orientation can be subscribed, following the same -f/-p
            // choice as the lookup.
            if ((factoryTest == 1) || (enableCompassFactory == 1))
            {
                if (compassfound)
                {
                    _compass.ReportInterval = 20;

                    _compass.ReadingChanged += new TypedEventHandler<Compass, CompassReadingChangedEventArgs>(CompassOnReadingChanged);
                }
            }
            else
            {
                if (orifound)
                {
                    _orientation.ReportInterval = 20;

                    _orientation.ReadingChanged += new TypedEventHandler<OrientationSensor, OrientationSensorReadingChangedEventArgs>(OrientationOnReadingChanged);



                }
            }
            // The estimate assumes one reading per sensor every 20 ms with integer division.
            // Example: 800 samples over 3 sensors gives 800/3 = 266, times 20 is 5320, divided by
            // 1000 is 5, plus 1, so 6 seconds. A single sensor with 400 gives 1 + 8 = 9 seconds.
            if ((factoryTest == 1) || (enableCompassFactory == 1) || (enableAccelFactory == 1) || (enableGyroFactory == 1) || (enableMagFactory == 1) || (enableALSFactory == 1) || (enableSecondaryAccelFactory == 1))
            {
                int timeEst = 1;
                if (noofsensorfound <= 1)
                    timeEst += (totalNoOfsample * 20) / 1000;
                else
                    timeEst += ((totalNoOfsample / noofsensorfound) * 20) / 1000;
                Console.WriteLine("\nPlease wait for Test Completion: Total No of Sample  : " + totalNoOfsample + ", Max EstTime :" + timeEst + "Sec");
            }
            Console.WriteLine("Total No of Sensor Found  : " + noofsensorfound);
            Console.WriteLine("Start Time  : " + (starttime.ToString()));

            // Busy-wait on the main thread while the handlers run. Without sampleloop (for example
            // -c alone) it never breaks and runs until the process is stopped. With no sensor
            // found it is skipped.
            while (noofsensorfound > 0)
            {
                // noofsample is read here without syncLockCnt while handlers decrement it under
                // the lock, so the read is volatile: a plain read could be hoisted out of the loop.
                if ((sampleloop == 1) && (Volatile.Read(ref noofsample) < 1))
                    break;

            };
            // The handlers are detached, so no reading arrives after this point or writes to the
            // file once it is closed.
            if (srafound && (_secondaryaccelerometer != null)) _secondaryaccelerometer.ReadingChanged -= CustomSensorReadingChanged;
            if (accfound) _accelerometer.ReadingChanged -= AccelerometerOnReadingChanged;
            if (gyrfound) _gyrometer.ReadingChanged -= GyrometerOnReadingChanged;
            if (magfound) _magnetometer.ReadingChanged -= MagnetometerOnReadingChanged;
            if (alsfound) _lightsensor.ReadingChanged -= LightSensorOnReadingChanged;
            if (compassfound) _compass.ReadingChanged -= CompassOnReadingChanged;
            if (orifound) _orientation.ReadingChanged -= OrientationOnReadingChanged;
            // After a budgeted run this is at most 0. It can be below 0 because other handlers
            // keep decrementing until they are detached.
            Console.WriteLine("Test Results(no sample left) : " + noofsample);

            // Results are printed only for sensors that were found and whose test was requested by
            // -f or by their own flag.
            if (srafound)
            {
                if ((factoryTest == 1) || (enableSecondaryAccelFactory == 1))
                {

                    Console.WriteLine("SRA Status     : " + ((sraPass == true) ? "Pass" : "Fail"));
                    if (Fileflag == 1)
                    {
                        Byte[] buf = System.Text.Encoding.Default.GetBytes("Second Accel Status : " + ((sraPass == true) ? "Pass" : "Fail") + "\nFail Could be either: SRA not connected or Not Enabled \n");
                        lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                    }
                }
            }
            if (accfound)
            {
                if ((factoryTest == 1) || (enableAccelFactory == 1))
                {

                    Console.WriteLine("Accel Status   : " + ((accelPass == true) ? "Pass" : "Fail"));
                    if (Fileflag == 1)
                    {
                        Byte[] buf = System.Text.Encoding.Default.GetBytes("Accel Status : " + ((accelPass == true) ? "Pass" : "Fail") + "\n");
                        lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                    }
                }
            }
            if (gyrfound)
            {
                if ((factoryTest == 1) || (enableGyroFactory == 1))
                {

                    Console.WriteLine("Gyro Status    : " + ((gyroPass == true) ? "Pass" : "Fail"));
                    if (Fileflag == 1)
                    {
                        Byte[] buf = System.Text.Encoding.Default.GetBytes("Gyro Status  : " + ((gyroPass == true) ? "Pass" : "Fail") + "\n");
                        lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                    }
                }
            }
            if (magfound)
            {
                if ((factoryTest == 1) || (enableMagFactory == 1))
                {

                    Console.WriteLine("Mag Status     : " + ((magPass == true) ? "Pass" : "Fail"));
                    // Shows the accuracy kept by the magnetometer handler, or Unknown if no
                    // reading after the reference arrived.
                    Console.WriteLine("Mag Accuracy   : " + eMagAccuracy.ToString() + " (High: Mag Calibrated, Others: Not fully calibrated)"); 

                    if (Fileflag == 1)
                    {
                        Byte[] buf = System.Text.Encoding.Default.GetBytes("Mag Status   : " + ((magPass == true) ? "Pass" : "Fail") + "\n");
                        lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                    }
                }
            }
            if (alsfound)
            {
                if ((factoryTest == 1) || (enableALSFactory == 1))
                {

                    Console.WriteLine("ALS Status     : " + ((alsPass == true) ? "Pass" : "Fail"));
                    if (Fileflag == 1)
                    {
                        Byte[] buf = System.Text.Encoding.Default.GetBytes("ALS Status   : " + ((alsPass == true) ? "Pass" : "Fail") + "\n");
                        lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                    }
                }
            }
            if (compassfound)
            {
                if ((factoryTest == 1) || (enableCompassFactory == 1))
                {

                    // On the console the compass fails outright when no non-zero heading was seen.
                    // The file line below reports compassPass alone.
                    if (CompassNonZeroFound == true)
                        Console.WriteLine("Compass Status : " + ((compassPass == true) ? "Pass" : "Fail"));
                    else
                        Console.WriteLine("Compass Status : Fail");

                    if (Fileflag == 1)
                    {
                        Byte[] buf = System.Text.Encoding.Default.GetBytes("Compass Status : " + ((compassPass == true) ? "Pass" : "Fail") + "\n");
                        lock (syncLock) { dumpFile.Write(buf, 0, buf.Length); }
                    }
                }
            }
            // The file is opened only by -d, so it is closed only when Fileflag is 1, after the
            // handlers have been detached.
            if (Fileflag == 1)
                dumpFile.Close();
            Console.WriteLine("End Time  : " + (DateTime.Now));
            // Total time is measured from the starttime reset just before the handlers were
            // attached.
            Console.WriteLine("Test Complete  Total Time : " + (DateTime.Now - starttime).TotalMilliseconds + "\n");

        }
    }
}
