/*
 * Runs WR.exe under mono in its own process and waits up to 30 seconds for it to exit with code 0.
 * Every 200 ms, Run uses xdotool to look for a visible window named exactly OK. When one appears,
 * it saves the device log, presses Return and waits for the window to close. WR starts other
 * programs without waiting for them, so WaitFor polls the log for their start lines. Registry
 * values set here carry over between runs, because Device.State resets only the state file and the
 * log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>WR runs as its users run it: WR.exe under Mono, in a process of its own.</summary>
    public class WRTests
    {
        const string RIL = @"SOFTWARE\Microsoft\RIL";

        static string Xdotool(string args)
        {
            // Runs xdotool without a shell; once trimmed, empty output means no window matched.
            using (Process x = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string output = x.StandardOutput.ReadToEnd();
                x.WaitForExit();
                return output.Trim();
            }
        }

        /// <summary>
        /// Runs WR on a device in this state to its end. Each message box is closed with its OK
        /// button; the device log as it stood while the box was open is returned for each.
        /// </summary>
        static List<string> Run(params string[] state)
        {
            Device.State(state);
            List<string> boxes = new List<string>();
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Device.Dir, "WR.exe") + "\"") { UseShellExecute = false };
            using (Process wr = Process.Start(start))
            {
                Stopwatch watch = Stopwatch.StartNew();
                while (!wr.WaitForExit(200))
                {
                    Assert.True(watch.ElapsedMilliseconds < 30000, "WR did not end");
                    if (Xdotool("search --onlyvisible --name ^OK$") == "")
                        continue;
                    boxes.Add(Device.Log());
                    Xdotool("key Return");
                    // Without this wait, the next poll could still find the same box and count it
                    // twice.
                    while (!wr.HasExited && Xdotool("search --onlyvisible --name ^OK$") != "")
                        System.Threading.Thread.Sleep(100);
                }
                Assert.Equal(0, wr.ExitCode);
            }
            return boxes;
        }

        [Fact]
        public void Device_check_lets_only_the_right_terminal_on()
        {
            Assert.Empty(Run());
            // With no device code in the state, the device reports CIPHER6160, and WR must query
            // it before anything else.
            Assert.StartsWith("Coredll KernelIoControl 0x0101309C CIPHER6160", Device.Log());
            Assert.Contains("SetLocalTime", Device.Log());

            List<string> boxes = Run("DeviceCode=CIPHER6100");
            // The log saved at the box equals the final log, so WR does nothing after the box and
            // never reads GetSysInfo.
            Assert.Equal(new[] { Device.Log() }, boxes);
            Assert.DoesNotContain("GetSysInfo", Device.Log());
        }

        [Fact]
        public void DevCFG_comes_from_SystemCE_and_zero_digits_skip_the_radios()
        {
            // The RIL value is present, yet all-zero DevCFG must still produce no WWAN call.
            Device.Registry(RIL, "LastEquipmentState", 2);
            Assert.Empty(Run("DevCFG=00000000"));
            Assert.Contains("SystemCE GetSysInfo DevCFG=00000000\n", Device.Log());
            Assert.DoesNotContain("WWAN", Device.Log());
        }

        /// <summary>WR does not wait for the programs it starts: waits for this line in the device log.</summary>
        static string WaitFor(string line)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!Device.Log().Contains(line + "\n"))
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, line + " is not in the device log");
                System.Threading.Thread.Sleep(100);
            }
            return Device.Log();
        }

        [Fact]
        public void Bluetooth_starts_BT_Connect_and_asks_for_it_when_it_is_missing()
        {
            Device.Registry(@"Drivers\BuiltIn\BTHPwr", "PrevOn", 1);
            Device.Registry(@"System\State\Hardware", "Bluetooth", 8);
            Assert.Empty(Run("DevCFG=00100000"));
            string log = WaitFor("BT_Connect.exe started");
            // WR must look for the BT-Connect window before it starts the program.
            Assert.InRange(log.IndexOf("Coredll FindWindow BT-Connect\n"), 0, log.IndexOf("BT_Connect.exe started"));

            // With BT_Connect.exe moved away, WR shows one box right after reading DevCFG and
            // still sets the clock. The finally block moves the file back for the other tests.
            File.Move("/Windows/BT_Connect.exe", "/Windows/BT_Connect.exe.off");
            try
            {
                List<string> boxes = Run("DevCFG=00100000");
                Assert.Single(boxes);
                Assert.EndsWith("GetSysInfo DevCFG=00100000\n", boxes[0]);
                Assert.Contains("SetLocalTime", Device.Log());
                Assert.DoesNotContain("started", Device.Log());
            }
            finally
            {
                File.Move("/Windows/BT_Connect.exe.off", "/Windows/BT_Connect.exe");
            }
        }

        [Fact]
        public void GPRS_switches_the_radio_on_starts_GPRSConnect_and_reports_a_refusal()
        {
            Device.Registry(RIL, "LastEquipmentState", 2);
            Assert.Empty(Run("DevCFG=00000001"));
            string log = WaitFor("GPRSConnect.exe started");
            // SetWWANPower 1 must return 0 before GPRSConnect starts, and the device then stores
            // the radio as on.
            Assert.InRange(log.IndexOf("SystemCE SetWWANPower 1 -> 0\n"), 0, log.IndexOf("GPRSConnect.exe started"));
            Assert.Equal("1", Device.Get("WWANPower"));

            // WWANResult=5 makes the power call return 5. WR then shows one box right after that
            // call, the power is not stored and nothing is started.
            List<string> boxes = Run("DevCFG=00000001", "WWANResult=5");
            Assert.Single(boxes);
            Assert.EndsWith("SystemCE SetWWANPower 1 -> 5\n", boxes[0]);
            Assert.Null(Device.Get("WWANPower"));
            Assert.DoesNotContain("started", Device.Log());
        }

        [Fact]
        public void Reader_is_reset_on_a_CP60_only()
        {
            // The platform value and OrigName CP60 must give paired create, signal and close calls
            // on both 2DCam events. Changing only OrigName to 9700 must give none, because the
            // registry keeps the platform value.
            Device.Registry("Windows CE Tools", "Platform", "{8786CEC0-7256-413A-BAA3-39B5F435A826}");
            Device.Registry("Ident", "OrigName", "CP60");
            Run();
            Assert.Equal(new[] { "coredll CreateEvent 2DCamClose", "coredll EventModify 2DCamClose 1",
                "coredll CreateEvent 2DCamOpen", "coredll EventModify 2DCamOpen 1", "coredll CloseHandle 2DCamClose", "coredll CloseHandle 2DCamOpen" },
                Device.Log().Split('\n').Where(line => line.Contains("2DCam")));

            Device.Registry("Ident", "OrigName", "9700");
            Run();
            Assert.DoesNotContain("2DCam", Device.Log());
        }

        [Fact]
        public void Clock_is_set_from_the_RTC()
        {
            Run();
            // SetLocalTime stores LocalTime in the state file. It must fall within the 30 seconds
            // before now, and the RTC must have been read.
            DateTime set = DateTime.Parse(Device.Get("LocalTime"));
            Assert.InRange(DateTime.Now - set, TimeSpan.Zero, TimeSpan.FromSeconds(30));
            Assert.Contains("GetRtcDate", Device.Log());
        }
    }
}
