/*
 * Declares the SystemCE.dll entry points that Member calls when the OS major version is above 5;
 * Member treats a return of 0 as success and any other value as an error code.
 */
using System;
using System.Runtime.InteropServices;

namespace WR
{
    internal class Function
    {
        [DllImport("SystemCE.dll")]
        public static extern int GetWWANPower(ref byte onoff);

        [DllImport("SystemCE.dll")]
        public static extern int SetWWANPower(int onoff);//Set

        [DllImport("SystemCE.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetSysInfo(ref DataType.SYSINFO psysinfo);

        [DllImport("SystemCE.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetRtcDate(IntPtr pDate);
    }
}
