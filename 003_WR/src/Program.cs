/*
 * Runs once at startup to prepare a device: it reads the model name through a kernel IOCTL and
 * stops with a warning unless the name is CIPHER6160. It then runs Unlock.exe to unmount two
 * partitions. On OS major versions above 5 it also starts the Bluetooth and GPRS connection tools
 * when the matching DevCFG digits are nonzero. On CP60 devices it cycles the reader camera through
 * two named events, and in each supported case it finally sets the local clock from the RTC bytes.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;//FileInfo
using System.Windows.Forms;//Cursors
using System.Text;//System.Text.Encoding    ++
using System.Threading;//Thread.Sleep(..)   ++


namespace WR
{
    class Program
    {
        /// <summary>
        /// Reads the modem state from the registry rather than from native code, mapping the value
        /// 2 to onOff = 1 and anything else to 0. Unlike Member, it returns 0 when the value is
        /// found and 1 when it is missing, and in the missing case onOff is left unchanged. The RIL
        /// key must exist, because OpenSubKey returns null otherwise and the GetValue call throws.
        /// </summary>
        public static int GetWWANPower(ref byte onOff)
        {

            RegistryKey hklm = null;
            RegistryKey sub = null;
            int wwanPwrStatus = 0;

            hklm = Registry.LocalMachine;
            sub = hklm.OpenSubKey("SOFTWARE\\Microsoft\\RIL", true);
            if (sub.GetValue("LastEquipmentState") != null)
            {
                wwanPwrStatus = Convert.ToInt32(sub.GetValue("LastEquipmentState", 0));
                sub.Close();
                hklm.Close();
                if (wwanPwrStatus == 2)
                    onOff = 1;
                else
                    onOff = 0;

                return 0;
            }
            else
            {
                sub.Close();
                hklm.Close();

                return 1;
            }
        }

        // Create a getsubstring() method.
        static private void getsubstring(ref string gstr)
        {
            for (int x = 0; x < gstr.Length; x++)
            {
                if (gstr.Substring(x, 1) == "\0")
                {
                    gstr = gstr.Substring(0, x);
                    break;
                }
            }
        }

        /// <summary>
        /// The result of Member.GetSysInfo is not checked, so after a failed call this returns the
        /// struct's default, which is null.
        /// </summary>
        public static string GetDeviceId()
        {
            Member.SysInfo sysInfo = new Member.SysInfo();
            Member.GetSysInfo(ref sysInfo);
            return sysInfo.DevCFG;
        }

        static void Main(string[] args)
        {
            UInt32 IoCtlResult = 0;
            // 24-byte output buffer for the model-name IOCTL; only its first 20 bytes are read
            // below.
            UInt32 OutBufSize = 24;
            byte[] OutBuf = new byte[24];
            UInt32 BytesReturned = 0;
            String ModelName = "";

            /**CIPHER Model Name**/
            IoCtlResult = Win32.KernelIoControl(Win32.IOCTL_CIPHER_GET_DEVICE_CODE, IntPtr.Zero, 0, OutBuf, OutBufSize, ref BytesReturned);

            // KernelIoControl returns 0 on failure, and that case is treated as an unsupported
            // device.
            if (IoCtlResult == 0)
            {
                MessageBox.Show("Unsupported device", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }
            else
            {
                // Takes bytes 0, 2, 4 up to 18, one character each, so the name is exactly 10
                // characters long, the length of "CIPHER6160"; the odd bytes and the last four
                // bytes are skipped.
                for (int i = 0; i < OutBuf.Length - 4; i = i + 2)
                    ModelName = ModelName + Encoding.ASCII.GetString(OutBuf, i, 1);
            }

            if (ModelName == "CIPHER6160")
            {
                OperatingSystem os = new OperatingSystem(Environment.OSVersion.Platform, Environment.OSVersion.Version);
                Version version = os.Version;
                string devCfg = GetDeviceId();

                // Only major versions above 5 get the Bluetooth and GPRS steps; both branches hide
                // the partitions first and set the clock last.
                if (version.Major > 5)
                {
                    HidePartition();//hide partitions
                    
                    // DevCFG must have at least 8 characters with digits at indexes 2 and 7; a
                    // non-digit makes Convert.ToInt32 throw, and a null or shorter DevCFG throws
                    // as well.
                    if (Convert.ToInt32(devCfg[2].ToString()) > 0)
                        Bluetooth_WR();//Bluetooth connect
                    if (Convert.ToInt32(devCfg[7].ToString()) > 0)
                        GPRS_WR();//GPRS connect

                    // GetDeviceType reads the registry, so the reader camera is restarted only
                    // where it reports CP60.
                    if (GetDeviceType() == "CP60")
                        Reader_WR();//Reader Status


                    SetCurrentTime();
                    Cursor.Current = Cursors.Default;
                }
                else
                {
                    HidePartition();

                    if (GetDeviceType() == "CP60")
                        Reader_WR();//Reader Status

                    SetCurrentTime();
                    Cursor.Current = Cursors.Default;
                }
            }
            else
            {
                MessageBox.Show("Unsupported device", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }
        }
        /// <summary>
        /// Maps the Platform value under "Windows CE Tools" to a device type. The first GUID needs
        /// a further look at Ident\OrigName, the other two decide the type directly, and any other
        /// value gives "Unknow". Platform, and OrigName for the first GUID, must exist, or ToString
        /// on null throws.
        /// </summary>
        public static string GetDeviceType()
        {
            RegistryKey hklm = Registry.LocalMachine;
            RegistryKey subkey = hklm.OpenSubKey("Windows CE Tools");
            string os = subkey.GetValue("Platform").ToString();
            string Device = "Unknow";
            if (os == "{8786CEC0-7256-413A-BAA3-39B5F435A826}")
            {
                subkey.Close();
                subkey = hklm.OpenSubKey("Ident");
                if (subkey.GetValue("OrigName").ToString() == "CP60") Device = "CP60";
                else Device = "9700";
            }
            else if (os == "{733fbced-d7f5-46db-99d5-b96a8a7efdb8}")
            {
                Device = "CP60";
            }
            else if (os == "{8007c3cf-78a8-44bf-99d0-d26980477a1a}")
            {
                Device = "9700";
            }
            else Device = "Unknow";
            // Every branch ends here, so the key left open, Ident or Windows CE Tools, is closed once.
            subkey.Close();
            hklm.Close();
            return Device;
        }
        /// <summary>
        /// Makes two separate Unlock.exe runs; ExecuteFile does not wait, so the second run may
        /// start before the first one ends.
        /// </summary>
        public static void HidePartition()
        {
            ExecuteFile("\\Windows\\Unlock.exe", "UNMOUNT SYSTEM");
            ExecuteFile("\\Windows\\Unlock.exe", "UNMOUNT CAB");
        }
        /*
        * BT Function
        * function : Bluetooth_WR()
        * Description : Execute by Main()
        */
        public static void Bluetooth_WR()
        {
            byte btPwrStatus;
            FileInfo myFile = new FileInfo("\\Windows\\BT_Connect.exe");   // FileInfo class
            RegistryKey hklm = null, sub = null;

            hklm = Registry.LocalMachine;
            // If the key is absent, OpenSubKey returns null and the next line throws.
            sub = hklm.OpenSubKey("Drivers\\BuiltIn\\BTHPwr", true);
            // Without a PrevOn value nothing else is done, and only the keys are closed.
            if (sub.GetValue("PrevOn") != null)
            {
                /* Prepare to open BT-Connect */
                for (int i = 0; i < 10; i++)
                {
                    // PrevOn is read again on each pass, for up to 10 passes with a 2 s sleep
                    // after each miss, so the wait lasts about 20 s at most.
                    if (Convert.ToInt32(sub.GetValue("PrevOn")) == 1)
                    {
                        hklm = Registry.LocalMachine;
                        // The BTHPwr key is closed here; the key closed at the end is Hardware.
                        sub.Close();
                        sub = hklm.OpenSubKey("System\\State\\Hardware", true);
                        if (sub.GetValue("Bluetooth") != null)
                        {
                            btPwrStatus = (byte)Convert.ToInt32(sub.GetValue("Bluetooth", 0));
                            // BT_Connect.exe is started only when the Hardware Bluetooth value is
                            // exactly 8.
                            if (btPwrStatus == 8)
                            {
                                if (myFile.Exists)
                                {
                                    // The window-title check keeps a second BT-Connect instance
                                    // from starting while one is already open.
                                    if (Win32.FindWindow(null, "BT-Connect") == IntPtr.Zero)
                                        Process.Start("\\Windows\\BT_Connect.exe", "");
                                }
                                else
                                    MessageBox.Show("Please check BT-Connect exists ?");
                            }
                          }
                        break;
                    }
                   else
                           Thread.Sleep(2000);//wait for a while
                }
            }
             hklm.Close();
             sub.Close();
        }
        /*
        * GPRS Function
        * function : GPRS_WR()
        * Description : Execute by Main()
        */
        public static void GPRS_WR()
        {
            // Starts the GPRS tool only when LastEquipmentState is 2 and powering the modem on
            // through SystemCE.dll returns 0; a failed power-on shows a message instead. Main
            // calls this only on major versions above 5, the same case in which Member would pick
            // Function.
            RegistryKey hklm = null;
            RegistryKey sub = null;
            FileInfo myFile = new FileInfo("\\Windows\\GPRSConnect.exe");   // FileInfo class
            int gprsPwrStatus = 0;

            hklm = Registry.LocalMachine;
            sub = hklm.OpenSubKey("SOFTWARE\\Microsoft\\RIL", true);
            if (sub.GetValue("LastEquipmentState") != null)
            {
                gprsPwrStatus = Convert.ToInt32(sub.GetValue("LastEquipmentState", 0));
                if (gprsPwrStatus == 2)
                {
                    if (Function.SetWWANPower(1) == 0)
                    {
                        if (myFile.Exists)
                        {
                            // As with BT-Connect, an existing GPRS-Connect window prevents a
                            // second launch.
                            if (Win32.FindWindow(null, "GPRS-Connect") == IntPtr.Zero)
                                Process.Start("\\Windows\\GPRSConnect.exe", "");
                        }
                    }
                    else
                        MessageBox.Show("SetWWANPower on fail");
                }
            }

            sub.Close();
            hklm.Close();
        }

        /*
        * Descritption :  Execute Function Call
        * Parameter : filePath  executed file path
        * Parameter : arg  parameter
        * Return    : none
        */
        public static void ExecuteFile(string filePath, string arg)
        {
            // Starts filePath with arg, without the shell and without waiting, and a missing file
            // is silently skipped. Disposing the Process object releases it but does not end the
            // program it started.
            if (File.Exists(filePath))
            {
                Process pExecuteFile = new Process();

                pExecuteFile.StartInfo.FileName = filePath;
                pExecuteFile.StartInfo.UseShellExecute = false;
                pExecuteFile.StartInfo.Arguments = arg;

                pExecuteFile.Start();                       // Function call Execute File
                pExecuteFile.Dispose();
            }
        }

        /*
        * RTC Function
        * function : SetCurrentTime()
        */
        public static void SetCurrentTime()
        {
            // Each RTC byte's hex digits are read as a decimal number: byte 0x13 gives "13" and
            // the year 2013, while 0x1A gives "1A", which Convert.ToUInt16 rejects, so the catch
            // supplies the default. The read's result is not checked, so a failed read leaves
            // zeros, which give year 200, corrected to 2013, month and day 1, and the time
            // 00:00:00.
            byte[] date = new byte[50];
            Member.GetRtcDate(date);
            Win32.SYSTEMTIME st = new Win32.SYSTEMTIME();

            try
            {
                // Bytes 0, 1, 4, 5, 8 and 9 supply the year, month, day, hour, minute and second;
                // the other bytes are not used.
                st.wYear = Convert.ToUInt16("20" + date[0].ToString("X"));
                // Years outside 2003–2050 fall back to 2013, and each later field has its own
                // range and default.
                if (st.wYear > 2050 || st.wYear < 2003) st.wYear = 2013;
            }
            catch
            {
                st.wYear = 2013;
            }

            try
            {
                st.wMonth = Convert.ToUInt16(date[1].ToString("X"));
                if (st.wMonth > 12 || st.wMonth < 1) st.wMonth = 1;
            }
            catch
            {
                st.wMonth = 1;
            }

            try
            {
                st.wDay = Convert.ToUInt16(date[4].ToString("X"));
                if (st.wDay > 31 || st.wDay < 1) st.wDay = 1;
            }
            catch
            {
                st.wDay = 1;
            }

            try
            {
                st.wHour = Convert.ToUInt16(date[5].ToString("X"));
                if (st.wHour > 23 || st.wHour < 0) st.wHour = 18;
            }
            catch
            {
                st.wHour = 18;
            }

            try
            {
                st.wMinute = Convert.ToUInt16(date[8].ToString("X"));
                if (st.wMinute > 59 || st.wMinute < 0) st.wMinute = 0;
            }
            catch
            {
                st.wMinute = 0;
            }

            try
            {
                st.wSecond = Convert.ToUInt16(date[9].ToString("X"));
                if (st.wSecond > 59 || st.wSecond < 0) st.wSecond = 0;
            }
            catch
            {
                st.wSecond = 0;
            }

            // wDayOfWeek and wMilliseconds stay 0, and the result of SetLocalTime is not checked.
            Win32.SetLocalTime(ref st);
        }
        /*
        * Reader Function
        * function : Reader_WR()
        * Description : Execute by Main()
        */
        public static void Reader_WR()
        {
            // Signals the named event 2DCamClose, waits 1 s, then signals 2DCamOpen. CreateEvent
            // with a name opens the existing event if another process already created it, so
            // whichever process waits on these names receives the signals.
            IntPtr eventClose = IntPtr.Zero;
            IntPtr eventOpen = IntPtr.Zero;
            eventClose = Win32.CreateEvent(IntPtr.Zero, false, false, "2DCamClose");

            /*power down camera : set 2DCamClose Event*/
            Win32.EventModify(eventClose, 1);

            // Gives the close request time to take effect before the open event is signalled.
            System.Threading.Thread.Sleep(1000);

            eventOpen = Win32.CreateEvent(IntPtr.Zero, false, false, "2DCamOpen");
            /*power on camera : set 2DCamOpen Event*/
            Win32.EventModify(eventOpen, 1);

            Win32.CloseHandle(eventClose);
            Win32.CloseHandle(eventOpen);
        }
    }
}
