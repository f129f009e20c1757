using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Tests
{
    /// <summary>The device stand-in's state, log, SKU file and registry, as the tests set and read them.</summary>
    static class Device
    {
        public static readonly string Dir = Path.GetDirectoryName(typeof(Device).Assembly.Location);

        /// <summary>Starts the device afresh with these Key=Value lines and an empty log.</summary>
        public static void State(params string[] lines)
        {
            File.WriteAllLines(Environment.GetEnvironmentVariable("DEVICE_STATE"), lines);
            File.WriteAllText(Environment.GetEnvironmentVariable("DEVICE_LOG"), "");
        }

        public static string Get(string key)
        {
            foreach (string line in File.ReadAllLines(Environment.GetEnvironmentVariable("DEVICE_STATE")))
                if (line.StartsWith(key + "="))
                    return line.Substring(key.Length + 1);
            return null;
        }

        public static string Log()
        {
            return File.ReadAllText(Environment.GetEnvironmentVariable("DEVICE_LOG"));
        }

        /// <summary>Writes \SYSTEM\SKUA with this SKU, or removes it when sku is null.</summary>
        public static void Sku(string sku)
        {
            if (sku == null)
            {
                File.Delete("/SYSTEM/SKUA");
                return;
            }
            byte[] data = new byte[48];
            Encoding.ASCII.GetBytes("MFR01").CopyTo(data, 0);
            Encoding.ASCII.GetBytes(sku).CopyTo(data, 16);
            File.WriteAllBytes("/SYSTEM/SKUA", data);
        }

        public static void Registry(string key, string name, object value)
        {
            RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key);
            k.SetValue(name, value);
            k.Flush();
            k.Close();
        }

        public static object Registry(string key, string name)
        {
            return Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key).GetValue(name);
        }

        /// <summary>
        /// Runs a program's Main on this thread. Each message box is read and closed; the program's
        /// own form is handed to act and closed after it. Returns the message boxes' texts.
        /// </summary>
        public static List<string> Run(Assembly program, Action<Form> act)
        {
            List<string> messages = new List<string>();
            HashSet<Form> seen = new HashSet<Form>();
            EventHandler idle = delegate
            {
                if (Application.OpenForms.Count == 0)
                    return;
                Form form = Application.OpenForms[Application.OpenForms.Count - 1];
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                // A message box shown by Load can raise Idle before it is among the open forms, so
                // the program's form is handed on only once its Load has run (Mono's is_loaded).
                bool loaded = text != null || (bool)typeof(Form).GetField("is_loaded", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                if (!form.Visible || !loaded || !seen.Add(form))
                    return;
                if (text != null)
                    messages.Add((string)text.GetValue(form));
                else
                    act(form);
                form.Close();
            };
            Application.Idle += idle;
            try
            {
                program.GetType(program.GetName().Name + ".Program")
                    .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            finally
            {
                Application.Idle -= idle;
            }
            return messages;
        }

        /// <summary>
        /// Runs with this language file beside the exes in place of the shipped one, under the
        /// de-DE culture; the shipped file and the culture are put back afterwards.
        /// </summary>
        public static void Texts(string file, string xml, Action run)
        {
            string path = Path.Combine(Dir, file);
            string shipped = File.ReadAllText(path);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                File.WriteAllText(path, xml);
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                run();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.WriteAllText(path, shipped);
            }
        }

        /// <summary>Lets the form's timer and events run for a while.</summary>
        public static void Wait(int ms)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < ms)
                Application.DoEvents();
        }

        public static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }
    }
}
