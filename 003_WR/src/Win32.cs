/*
 * Holds the coredll.dll declarations and constants that Program uses for device identification,
 * window lookup, named events and setting the clock, along with CTL_CODE for building I/O control
 * codes.
 */
using System;
using System.Runtime.InteropServices;

namespace WR
{
    internal class Win32
    {
        /// <summary>
        /// Eight ushorts, 16 bytes in all, in the Win32 SYSTEMTIME order; the fields must stay in
        /// this order for SetLocalTime to read them correctly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEMTIME
        {
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
        }

        private const UInt32 METHOD_BUFFERED = 0;
        private const UInt32 FILE_ANY_ACCESS = 0;
        private const UInt32 FILE_DEVICE_UNKNOWN = 0x00000022;
        private const UInt32 FILE_DEVICE_POWER = 0x00000032;
        private const UInt32 FILE_DEVICE_HAL = 0x00000101;

        public const UInt32 FILE_ATTRIBUTE_NORMAL = 0x00000080;
        public const UInt32 GENERIC_READ = 0x80000000;
        public const UInt32 GENERIC_WRITE = 0x40000000;
        public const UInt32 CREATE_NEW = 0x00000001;
        public const UInt32 CREATE_ALWAYS = 0x00000002;
        public const UInt32 OPEN_EXISTING = 0x00000003;
        public const UInt32 FILE_SHARE_READ = 0x00000001;
        public const UInt32 FILE_SHARE_WRITE = 0x00000002;

        /// <summary>
        /// SetLastError lets the caller read the failure code with Marshal.GetLastWin32Error after
        /// a failed call.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "CreateFile", SetLastError = true)]
        public static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("coredll.dll", EntryPoint = "DeviceIoControl", SetLastError = true)]
        public extern static int DeviceIoControl(IntPtr hDevice, UInt32 dwIoControlCode, byte[] lpInBuffer, UInt32 nInBufferSize, byte[] lpOutBuffer, UInt32 nOutBufferSize, ref UInt32 lpBytesReturned, IntPtr lpOverlapped);

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        public static extern int CloseHandle(IntPtr hObject);

        /// <summary>
        /// SetLocalTime takes local time, while SetSystemTime below takes UTC.
        /// </summary>
        [DllImport("coredll.dll")]
        public extern static UInt32 SetLocalTime(ref SYSTEMTIME lpSystemTime);

        [DllImport("coredll.dll")]
        public extern static UInt32 SetSystemTime(ref SYSTEMTIME lpSystemTime);

        /// <summary>
        /// Packs an I/O control code: device type from bit 16 up, access in bits 14–15, function in
        /// bits 2–13 and method in bits 0–1. Function must therefore fit in 12 bits, and Method and
        /// Access in 2 bits each.
        /// </summary>
        public static UInt32 CTL_CODE(UInt32 DeviceType, UInt32 Function, UInt32 Method, UInt32 Access)
        {
            return ((DeviceType << 16) | (Access << 14) | (Function << 2) | Method);
        }

        /// <summary>
        /// FILE_DEVICE_HAL 0x101 shifted to 0x01010000, ORed with 3111 &lt;&lt; 2 = 0x309C, gives
        /// 0x0101309C; this is a static field rather than a const, so it is computed during type
        /// initialization.
        /// </summary>
        public static UInt32 IOCTL_CIPHER_GET_DEVICE_CODE = CTL_CODE(FILE_DEVICE_HAL, 3111, METHOD_BUFFERED, FILE_ANY_ACCESS);

        /// <summary>
        /// Sends the code to the kernel with optional input and output buffers, and pBytesReturned
        /// receives the number of bytes written.
        /// </summary>
        [DllImport("Coredll.dll", EntryPoint = "KernelIoControl")]
        public static extern UInt32 KernelIoControl(UInt32 dwIoControlCode, IntPtr lpInBuf, UInt32 nInBufSize, Byte[] lpOutBuf, UInt32 nOutBufSize, ref UInt32 pBytesReturned);

        [DllImport("coredll.dll", EntryPoint = "CreateEvent")]
        public static extern IntPtr CreateEvent(IntPtr EventAttributes, bool ManualReset, bool InitialState, string Name);

        [DllImport("coredll.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EventModify(IntPtr hEvent, [MarshalAs(UnmanagedType.U4), In] int dEvent);

        [DllImport("Coredll.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string className, string windowName);

        /// <summary>
        /// 0x22 &lt;&lt; 16 = 0x00220000, ORed with 2570 &lt;&lt; 2 = 0x2828, gives 0x00222828.
        /// </summary>
        public static UInt32 IOCTL_GET_RTC_DATE = CTL_CODE(FILE_DEVICE_UNKNOWN, 2570, METHOD_BUFFERED, FILE_ANY_ACCESS);
    }
}
