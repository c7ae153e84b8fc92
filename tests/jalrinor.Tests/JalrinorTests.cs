/*
 * Runs the built jalrinor as a separate dotnet process for each case and checks what it prints to
 * standard output or writes to a dump file. Every case goes through Run, which writes the trace to
 * a temporary file, points SENSOR_READINGS at it, waits up to a minute and returns the captured
 * output. A trace has one line per reading, each a sensor class name followed by its values. The
 * replay sensors cycle through their lines, so a trace with two lines for one sensor makes its
 * readings alternate.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace jalrinor.Tests
{
    /// <summary>
    /// Each case runs the built jalrinor as its own process, as a user does, on a trace of sensor
    /// readings that the stand-in in stubs/ replays (SENSOR_READINGS).
    /// </summary>
    public class JalrinorTests
    {
        /// <summary>
        /// This is the prefix of a secondary-accelerometer line. Tests append five numbers to it,
        /// and the first one (45 in Steady) comes back as the printed angle, as "Angle :45" and
        /// "45.00".
        /// </summary>
        private const string Sra = "CustomSensor {bbbc1b24-dee8-4c87-ae30-6b0a0306d857} ";

        // A device lying still on a table under 300 lux.
        private const string Steady =
            "Accelerometer 0.01234567 -0.0234 -0.9987\n" +
            "Gyrometer 0.061 -0.122 0.031\n" +
            "Magnetometer 21.3 -4.7 -38.2 High\n" +
            "Compass 132.4 135.1 High\n" +
            "OrientationSensor 0.0118 -0.0061 0.381 0.9245\n" +
            "LightSensor 300\n" +
            Sra + "45 1 0.0127 -0.0229 -0.9991\n";

        /// <summary>
        /// The Y axis moves by 0.1 between the two alternating readings. That is enough for the
        /// plain -a check to fail it, while the -f -s run below still passes it.
        /// </summary>
        private const string AccelJumps = "Accelerometer 0 0 1\nAccelerometer 0 0.1 1\n";

        /// <summary>
        /// A null trace leaves SENSOR_READINGS unset, so every GetDefault returns null and jalrinor
        /// sees no sensors. The temporary file is still created, and it is always deleted in the
        /// finally block.
        /// </summary>
        private static string Run(string trace, params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "jalrinor.dll"));
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            // Dropping any inherited value keeps a variable set in the test runner's own
            // environment from feeding a trace into cases that pass null.
            start.Environment.Remove("SENSOR_READINGS");
            string file = Path.GetTempFileName();
            try
            {
                if (trace != null)
                {
                    File.WriteAllText(file, trace);
                    start.Environment["SENSOR_READINGS"] = file;
                }
                using Process process = Process.Start(start);
                // Reading starts before the wait so that a long output cannot fill the pipe and
                // stall the child while WaitForExit blocks.
                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(60000))
                {
                    // Kill(true) also ends child processes, so a hung run is torn down before the
                    // assertion reports which arguments hung.
                    process.Kill(true);
                    Assert.Fail("jalrinor " + string.Join(" ", args) + " did not end");
                }
                // Once the process has exited, the read reaches end of stream, so Result returns
                // the whole output rather than blocking.
                return output.Result;
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void HelpPrintsUsageAndVersion()
        {
            // With a null trace no sensor exists, so this shows that -h prints its text without
            // needing any readings.
            string output = Run(null, "-h");
            Assert.Contains("Usage: jalrinor", output);
            Assert.Contains("Application Version:", output);
        }

        [Theory]
        [InlineData("")]
        [InlineData("f")]
        [InlineData("-n")]
        [InlineData("-n abc")]
        [InlineData("-d relative.txt")]
        public void WrongArgumentsPrintUsage(string args)
        {
            // Splitting the empty case with RemoveEmptyEntries passes no arguments at all. The
            // last case expects a dump path given as a relative name to be rejected.
            string output = Run(Steady, args.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            Assert.Contains("Usage: jalrinor", output);
            // This proves jalrinor stopped after printing usage, because the sensor count line
            // only appears once a test actually runs.
            Assert.DoesNotContain("Total No of Sensor Found", output);
        }

        [Fact]
        public void UnknownOptionIsReportedAndTheRunGoesOn()
        {
            // The unknown -z is reported, but the -a run that follows it still completes and
            // passes.
            string output = Run(Steady, "-z", "-a", "-n", "60");
            Assert.Contains("Command line arguments are wrong -z", output);
            Assert.Contains("Accel Status   : Pass", output);
        }

        [Fact]
        public void CalibrationStreamsTaggedRows()
        {
            string output = Run(Steady, "-c", "-n", "40");
            // The trace gives X as 0.01234567, and the row shows 0.0123, so values are expected
            // rounded to four decimals. The second field is an unpinned number, matched by [\d.]+.
            Assert.Matches(@"(?m)^\.10 [\d.]+, 0\.0123, -0\.0234, -0\.9987$", output);
            Assert.Matches(@"(?m)^\.11 [\d.]+, 0\.061, -0\.122, 0\.031$", output);
            Assert.Matches(@"(?m)^\.12 [\d.]+, 21\.3, -4\.7, -38\.2, High$", output);
            // The orientation row carries only the quaternion's X, Y and Z, 0.0118, -0.0061 and
            // 0.381; W (0.9245) is not expected in it.
            Assert.Matches(@"(?m)^\.17 [\d.]+, 0\.0118, -0\.0061, 0\.381$", output);
        }

        [Fact]
        public void DumpWritesSamplesAndStatusToTheFile()
        {
            // A fresh file name per run keeps parallel or repeated runs from reading each other's
            // dump.
            string dump = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            try
            {
                Run(Steady, "-a", "-n", "120", "-d", dump, "-w");
                string text = File.ReadAllText(dump);
                Assert.Contains("First Sample accel", text);
                Assert.Contains("Accel Count:", text);
                Assert.Contains("Accel Status : Pass", text);
            }
            finally
            {
                File.Delete(dump);
            }
        }

        [Fact]
        public void FactoryTestPassesEverySensorOfASteadyDevice()
        {
            string output = Run(Steady, "-f", "-n", "900");
            // Steady holds six sensors: the secondary accelerometer plus the five standard ones,
            // each passing its check.
            Assert.Contains("Total No of Sensor Found  : 6", output);
            foreach (string status in new[] { "SRA Status     : Pass", "Accel Status   : Pass", "Gyro Status    : Pass", "Mag Status     : Pass", "ALS Status     : Pass", "Compass Status : Pass" })
                Assert.Contains(status, output);
        }

        [Theory]
        [InlineData("Accelerometer 0.01 -0.02 -0.99\n", "Pass")]
        [InlineData(AccelJumps, "Fail")]
        [InlineData("Accelerometer 0 0 0\n", "Fail")]
        public void AccelerometerFailsOnAJumpOrZero(string trace, string status)
        {
            Assert.Contains("Accel Status   : " + status, Run(trace, "-a", "-n", "120"));
        }

        [Fact]
        public void SteadyGyrometerPasses()
        {
            Assert.Contains("Gyro Status    : Pass", Run(Steady, "-g", "-n", "120"));
        }

        [Fact]
        public void MagnetometerPassesWhenNonZeroAndReportsItsAccuracy()
        {
            string output = Run(Steady, "-m", "-n", "120");
            Assert.Contains("Mag Status     : Pass", output);
            Assert.Contains("Mag Accuracy   : High", output);
            Assert.Contains("Mag Status     : Fail", Run("Magnetometer 0 0 0 Unknown\n", "-m", "-n", "120"));
        }

        [Theory]
        [InlineData("Compass 132.4 135.1 High\n", "Pass")]
        [InlineData("Compass 359 1 High\nCompass 1 3 High\n", "Pass")]
        [InlineData("Compass 100 102 High\nCompass 110 112 High\n", "Fail")]
        [InlineData("Compass 0 0 Unknown\n", "Fail")]
        public void CompassFailsWhenTheHeadingMovesOrIsZero(string trace, string status)
        {
            Assert.Contains("Compass Status : " + status, Run(trace, "-p", "-n", "120"));
        }

        [Fact]
        public void LightSensorIsJudgedAgainstTheGivenLuxLevel()
        {
            string output = Run(Steady, "-l", "100", "-n", "120");
            Assert.Contains("ALS Status     : Pass", output);
            // Steady reports 300 lux: against a level of 100 it passes, since 300 >= 100, and
            // against 500 it fails.
            Assert.Contains("ALS LUX value 300 >= 100", output);
            Assert.Contains("ALS Status     : Fail", Run(Steady, "-l", "500", "-n", "120"));
        }

        [Fact]
        public void SecondaryAccelerometerPassesOnNonZeroValues()
        {
            string output = Run(Steady, "-r", "-n", "60");
            Assert.Contains("Angle :45", output);
            Assert.Contains("SRA Status     : Pass", output);
            // An SRA line whose angle and axes are all zero is expected to fail.
            Assert.Contains("SRA Status     : Fail", Run(Sra + "0 0 0 0 0\n", "-r", "-n", "60"));
        }

        [Fact]
        public void FunctionalCheckPassesAJumpingAccelerometer()
        {
            Assert.Contains("Accel Status   : Pass", Run(AccelJumps, "-f", "-s", "-n", "120"));
        }

        [Fact]
        public void VerbosePrintsTheFirstSample()
        {
            Assert.Contains("First Sample accel X:", Run(Steady, "-a", "-v", "-n", "60"));
        }

        [Fact]
        public void AccessToTheSecondaryAccelerometerIsFollowed()
        {
            // The appended line stands for the access state of the secondary accelerometer. Denied
            // access makes it unavailable, while Allowed triggers the change callback and prints
            // the angle on its own line.
            string denied = Run(Steady + "DeviceAccessInformation DeniedByUser\n", "-r", "-n", "60");
            Assert.Contains("Custom sensor access denied", denied);
            Assert.Contains("Second Accelerometer is unavailable.", denied);

            string allowed = Run(Steady + "DeviceAccessInformation Allowed\n", "-r", "-n", "60");
            Assert.Contains("OnAccessChanged Called", allowed);
            Assert.Matches(@"(?m)^45\.00$", allowed);
        }

        [Fact]
        public void WithoutSensorsEveryOneIsUnavailable()
        {
            // Without a trace, each of the six sensors must be reported missing and the found
            // count must be zero.
            string output = Run(null, "-f");
            foreach (string name in new[] { "Second Accelerometer", "Accelerometer", "LightSensor", "Gyrometer", "Magnetometer", "Compass" })
                Assert.Contains(name + " is unavailable.", output);
            Assert.Contains("Total No of Sensor Found  : 0", output);
        }
    }
}
