/*
 * Describes the block that the native GetSysInfo calls fill in, as a sequential struct of
 * fixed-length byte arrays, and Member.GetSysInfo then decodes each array into a string. Field
 * order and SizeConst values must match the native layout exactly, because each field's position
 * is the sum of the sizes before it.
 */
using System.Runtime.InteropServices;

namespace WR
{
    internal class DataType
    {
        /// <summary>
        /// Six 16-byte arrays and seven 32-byte arrays give 320 bytes in all, with no padding
        /// between the byte arrays.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SYSINFO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] DevDesc;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] DevCFG;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] SerialNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] SerialNumReadOnly;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] SerialNumPCBA;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Manufactory;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ManuDate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] OsVer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] BootloaderVer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] MicroPVer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] BTAddress;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] WiFiAddress;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] IMEI;
        }  
    }
}
