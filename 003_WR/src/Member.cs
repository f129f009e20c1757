/*
 * Wraps the native system calls so that callers need not pick a library: each method checks the OS
 * major version on every call, going to SystemCE.dll above 5 and to SystemMobile.dll otherwise. It
 * turns the native 0-for-success code into 1 for success and 0 for failure, and keeps any native
 * failure code in the shared errCode field. GetSysInfo also converts the raw fixed-length byte
 * arrays into strings cut at their first NUL.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace WR
{
    internal class Member
    {
        /// <summary>
        /// Holds the last nonzero native result; every public method resets it to 0 on entry, so it
        /// only reflects the most recent call.
        /// </summary>
        private static int errCode;
        // Create a getsubstring() method.
        static private void getsubstring(ref string gstr)
        {
            // Cuts the string at its first NUL character, so a decoded 16-byte buffer holding
            // "ABC" followed by 13 NULs becomes "ABC"; a string with no NUL is left unchanged.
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
        /// Managed, string form of DataType.SYSINFO, filled one field at a time by GetSysInfo.
        /// </summary>
        public struct SysInfo
        {
            public string DevDesc;
            public string DevCFG;
            public string SerialNum;
            public string SerialNumReadOnly;
            public string SerialNumPCBA;
            public string Manufactory;
            public string ManuDate;
            public string OsVer;
            public string BootloaderVer;
            public string MicroPVer;
            public string BTAddress;
            public string WiFiAddress;
            public string IMEI;
        }  
        
        /// <summary>
        /// Returns 1 and fills sysInfo when the native call returns 0; otherwise it returns 0,
        /// stores the code in errCode and leaves sysInfo untouched, so the fields of a new struct
        /// stay null.
        /// </summary>
        public static int GetSysInfo(ref SysInfo sysInfo)
        {
            OperatingSystem os = new OperatingSystem(Environment.OSVersion.Platform, Environment.OSVersion.Version);
            int ret = 0;
            errCode = 0;

            DataType.SYSINFO psysinfo = new DataType.SYSINFO();
            // Only the major version is tested: above 5 uses SystemCE.dll, while 5 or below uses
            // SystemMobile.dll.
            if (os.Version.Major > 5)
                ret = Function.GetSysInfo(ref psysinfo);//((CE7)
            else
                ret = FunctionWM.GetSysInfo(ref psysinfo);//(Wince6)

            if (ret == 0)
            {
                // Each decode reads the whole array, 16 or 32 bytes to match its SizeConst, and
                // getsubstring then drops the NUL padding.
                sysInfo.DevDesc = Encoding.ASCII.GetString(psysinfo.DevDesc, 0, 16);
                getsubstring(ref sysInfo.DevDesc);

                sysInfo.DevCFG = Encoding.ASCII.GetString(psysinfo.DevCFG, 0, 16);
                getsubstring(ref sysInfo.DevCFG);

                sysInfo.SerialNum = Encoding.ASCII.GetString(psysinfo.SerialNum, 0, 16);
                getsubstring(ref sysInfo.SerialNum);

                sysInfo.SerialNumReadOnly = Encoding.ASCII.GetString(psysinfo.SerialNumReadOnly, 0, 16);
                getsubstring(ref sysInfo.SerialNumReadOnly);

                sysInfo.SerialNumPCBA = Encoding.ASCII.GetString(psysinfo.SerialNumPCBA, 0, 16);
                getsubstring(ref sysInfo.SerialNumPCBA);

                sysInfo.Manufactory = Encoding.ASCII.GetString(psysinfo.Manufactory, 0, 32);
                getsubstring(ref sysInfo.Manufactory);

                sysInfo.ManuDate = Encoding.ASCII.GetString(psysinfo.ManuDate, 0, 16);
                getsubstring(ref sysInfo.ManuDate);

                sysInfo.OsVer = Encoding.ASCII.GetString(psysinfo.OsVer, 0, 32);
                getsubstring(ref sysInfo.OsVer);

                sysInfo.BootloaderVer = Encoding.ASCII.GetString(psysinfo.BootloaderVer, 0, 32);
                getsubstring(ref sysInfo.BootloaderVer);

                sysInfo.MicroPVer = Encoding.ASCII.GetString(psysinfo.MicroPVer, 0, 32);
                getsubstring(ref sysInfo.MicroPVer);

                sysInfo.BTAddress = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}{5:X2}", psysinfo.BTAddress[0], psysinfo.BTAddress[1], psysinfo.BTAddress[2], psysinfo.BTAddress[3], psysinfo.BTAddress[4], psysinfo.BTAddress[5]);
                sysInfo.BTAddress = Encoding.ASCII.GetString(psysinfo.BTAddress, 0, 32);

                sysInfo.WiFiAddress = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}{5:X2}", psysinfo.WiFiAddress[0], psysinfo.WiFiAddress[1], psysinfo.WiFiAddress[2], psysinfo.WiFiAddress[3], psysinfo.WiFiAddress[4], psysinfo.WiFiAddress[5]);
                sysInfo.WiFiAddress = Encoding.ASCII.GetString(psysinfo.WiFiAddress, 0, 32);
                getsubstring(ref sysInfo.WiFiAddress);
                getsubstring(ref sysInfo.BTAddress);

                sysInfo.IMEI = Encoding.ASCII.GetString(psysinfo.IMEI, 0, 32);
                getsubstring(ref sysInfo.IMEI);

                return 1;//true
            }
            else
            {
                errCode = ret;

                return 0;//false
            }
        }

        /// <summary>
        /// The native call writes the power state into onOff, and that byte is only meaningful when
        /// this method returns 1.
        /// </summary>
        public static int GetWWANPower(ref byte onOff)
        {
            OperatingSystem os = new OperatingSystem(Environment.OSVersion.Platform, Environment.OSVersion.Version);
            int ret = 0;
            errCode = 0;

            if (os.Version.Major > 5)
                ret = Function.GetWWANPower(ref onOff);//((CE7)
            else
                ret = FunctionWM.GetWWANPower(ref onOff);//(Wince6)

            if (ret == 0)
                return 1;//true
            else
            {
                errCode = ret;

                return 0;//false
            }
        }

        /// <summary>
        /// Passes onOff straight to the native call and reports 1 when that call returns 0.
        /// </summary>
        public static int SetWWANPower(int onOff)
        {
            OperatingSystem os = new OperatingSystem(Environment.OSVersion.Platform, Environment.OSVersion.Version);
            int ret = 0;
            errCode = 0;

            if (os.Version.Major > 5)
                ret = Function.SetWWANPower(onOff);//((CE7)
            else
                ret = FunctionWM.SetWWANPower(onOff);//(Wince6)

            if (ret == 0)
                return 1;//true
            else
            {
                errCode = ret;

                return 0;//false
            }
        }

        /// <summary>
        /// Native code writes into an unmanaged buffer the same size as buffPoint, and the bytes
        /// are copied back only on success, so after a failure buffPoint keeps its previous
        /// contents. The caller's array length sets both the allocation and the copy;
        /// SetCurrentTime passes 50 bytes.
        /// </summary>
        public static int GetRtcDate(byte[] buffPoint)
        {
            OperatingSystem os = new OperatingSystem(Environment.OSVersion.Platform, Environment.OSVersion.Version);
            int ret = 0;
            errCode = 0;
            if (os.Version.Major > 5)
            {//(CE7		
                IntPtr date = Marshal.AllocHGlobal(buffPoint.Length);
                ret = Function.GetRtcDate(date);
                if (ret == 0)
                    Marshal.Copy(date, buffPoint, 0, buffPoint.Length);
                // The buffer is freed whether or not the call succeeded, after any copy has been
                // taken.
                Marshal.FreeHGlobal(date);
            }
            else
            {
                IntPtr date = Marshal.AllocHGlobal(buffPoint.Length);
                ret = FunctionWM.GetRtcDate(date);
                if (ret == 0)
                    Marshal.Copy(date, buffPoint, 0, buffPoint.Length);
                Marshal.FreeHGlobal(date);
            }
            // ret comes from whichever branch ran and maps to the same 1/0 result as the other
            // methods.
            if (ret == 0)
                return 1;//true
            else
            {
                errCode = ret;
                return 0;//false
            }
        }
    }
}
