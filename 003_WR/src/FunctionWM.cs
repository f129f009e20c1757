/*
 * Declares the same calls from SystemMobile.dll, which Member uses when the OS major version is 5
 * or lower; their return values follow the same 0-for-success rule.
 */
using System;
using System.Runtime.InteropServices;

namespace WR
{
    internal class FunctionWM
    {
        [DllImport("SystemMobile.dll")]//native WMDLL on wince 6.0
        public static extern int GetWWANPower(ref byte onoff);

        [DllImport("SystemMobile.dll")]//native WMDLL on wince 6.0
        public static extern int SetWWANPower(int onoff);//Set

        [DllImport("SystemMobile.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetSysInfo(ref DataType.SYSINFO psysinfo);

        /// <summary>
        /// This overload takes a managed array, but Member.GetRtcDate calls the IntPtr form below
        /// instead.
        /// </summary>
        [DllImport("SystemMobile.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetRtcDate(byte[] pDate);

        [DllImport("SystemMobile.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetRtcDate(IntPtr pDate);//GetRTCDate
    }
}
