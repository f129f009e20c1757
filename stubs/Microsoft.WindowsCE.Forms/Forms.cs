// Stand-in for Microsoft.WindowsCE.Forms, the .NET Compact Framework's library for the device's
// forms. It holds only the members the programs call. The platform is the device's: it is read
// from the device stand-in's state file (DEVICE_STATE, key Platform), WinCEGeneric when it names none.
using System;
using System.IO;

namespace Microsoft.WindowsCE.Forms
{
    public enum WinCEPlatform
    {
        WinCEGeneric,
        PocketPC,
        Smartphone
    }

    public static class SystemSettings
    {
        public static WinCEPlatform Platform
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("DEVICE_STATE");
                if (string.IsNullOrEmpty(path))
                    path = "/tmp/device.state";
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        if (line.StartsWith("Platform="))
                            return (WinCEPlatform)Enum.Parse(typeof(WinCEPlatform), line.Substring(9).Trim());
                    }
                }
                return WinCEPlatform.WinCEGeneric;
            }
        }
    }

    public struct Message
    {
        public int Msg { get; set; }
    }

    /// <summary>
    /// A window that receives the system's messages. Nothing sends it messages here: the OS's
    /// broadcasts would arrive at WndProc.
    /// </summary>
    public class MessageWindow
    {
        public string Text { get; set; }

        protected virtual void WndProc(ref Message m)
        {
        }
    }
}
