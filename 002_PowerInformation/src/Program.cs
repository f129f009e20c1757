/*
 * Checks the hardware before starting the UI: builds a HAL control code, asks the kernel for a
 * 24-byte device signature, turns alternate bytes into a string, and runs Form1 only when it
 * matches one fixed value; a failed call or a mismatch shows an error and exits.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;

namespace PowerInformation
{
    static class Program
    {
        const uint FILE_DEVICE_HAL = 0x00000101;
        const uint METHOD_BUFFERED = 0;
        const uint FILE_ANY_ACCESS = 0;

        [DllImport("Coredll.dll")]
        public static extern uint KernelIoControl(uint dwIoControlCode,
               IntPtr lpInBuf, uint nInBufSize, byte[] lpOutBuf, uint nOutBufSize,
               ref uint pBytesReturned);

        /// <summary>
        /// Packs the fields into a Windows control code; e.g. device 0x101, function 3111,
        /// buffered, any access gives 0x01010000 | 0x309C = 0x0101309C.
        /// </summary>
        public static uint CTL_CODE(uint DeviceType, uint Function, uint Method, uint Access)
        {
            return ((DeviceType << 16) | (Access << 14) | (Function << 2) | Method);
        }

        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            uint result = 0;
            uint uiOutputBufferSize = 24;
            byte[] strOutputBuffer = new byte[24];
            uint uiBytesReturned = 0;
            //  IOCTL to retrieve Device HW Signature
            uint CTL_GET_SIGNATURE = CTL_CODE(FILE_DEVICE_HAL, 3111, METHOD_BUFFERED, FILE_ANY_ACCESS);
            string searchString = "";

            // do KernelIoControl call
            result = KernelIoControl(CTL_GET_SIGNATURE, IntPtr.Zero, 0, strOutputBuffer, uiOutputBufferSize, ref uiBytesReturned);

            // KernelIoControl returns zero on failure, so an unsupported call stops here before
            // the buffer is read.
            if (result == 0)
            {
                MessageBox.Show("Unsupported device", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            // Reads bytes 0, 2, ..., 18, the first of each two-byte pair below index 20, giving a
            // 10-character string; the last four bytes are ignored.
            for (int i = 0; i < strOutputBuffer.Length - 4; i = i + 2)
            {
                searchString += Encoding.ASCII.GetString(strOutputBuffer, i, 1);
            }

            if (searchString == "CIPHER6160")
            {
                Application.Run(new Form1());
            }
            else
            {
                MessageBox.Show("Unsupported device", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }
        }
    }
}
