/*
 * Drives the HeaterPower program through the Device helpers. Each test writes the SKU file and a
 * fresh device state, runs Main on the test thread, and checks or clicks controls in the callback.
 * After Run returns, it reads the log or state the device libraries wrote. Shown and Enabled find
 * controls by name anywhere in the form, so a renamed control fails with an index error, not an
 * assertion.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class HeaterPowerTests
    {
        /// <summary>
        /// Device.Run finds the type named after this assembly plus ".Program" and calls its
        /// non-public static Main.
        /// </summary>
        static readonly System.Reflection.Assembly Program = typeof(HeaterPower.Form1).Assembly;

        static bool Shown(Form form, string name)
        {
            return Device.Find<Label>(form, name).Visible;
        }

        static bool Enabled(Form form, string name)
        {
            return Device.Find<Button>(form, name).Enabled;
        }

        [Fact]
        public void Start_reads_the_heater_through_the_platforms_library()
        {
            // The program accepts this SKU as having a heater; the SKU in the no-heater test
            // differs from it by one letter.
            Device.Sku("6160STD000H00");
            Device.State("Platform=PocketPC", "HeaterPower=1");
            Device.Run(Program, form =>
            {
                Assert.True(Shown(form, "Lab_ON") && !Shown(form, "Lab_OFF") && !Shown(form, "Lab_Unknown"));
                Assert.False(Enabled(form, "Btn_On"));
                Assert.True(Enabled(form, "Btn_Off"));
            });
            // The expected start order is to mount SYSTEM through Unlock.exe, wait, close both
            // handles, unmount again and only then read the heater through SystemMobile. The
            // trailing empty string is there because the log ends with a newline.
            Assert.Equal(new[] { "coredll CreateProcess Unlock.exe MOUNT SYSTEM", "coredll WaitForSingleObject process",
                "coredll CloseHandle process", "coredll CloseHandle thread", "coredll CreateProcess Unlock.exe UNMOUNT SYSTEM",
                "coredll WaitForSingleObject process", "coredll CloseHandle process", "coredll CloseHandle thread",
                "SystemMobile GetHeaterPower 1 -> 1", "" },
                Device.Log().Split('\n'));

            // With no Platform line, SystemSettings falls back to WinCEGeneric, so the heater is
            // read through SystemCE. State also empties the log, so only this run is checked.
            Device.State("HeaterPower=0");
            Device.Run(Program, form =>
            {
                Assert.True(Shown(form, "Lab_OFF") && !Shown(form, "Lab_ON"));
                Assert.True(Enabled(form, "Btn_On"));
                Assert.False(Enabled(form, "Btn_Off"));
            });
            Assert.Contains("SystemCE GetHeaterPower 0 -> 1", Device.Log());
        }

        [Fact]
        public void Start_without_a_sku_or_a_heater_disables_the_buttons()
        {
            Device.Sku(null);
            Device.State();
            Assert.Equal(new[] { "This machine don't has Sku number" }, Device.Run(Program, form =>
                Assert.False(Enabled(form, "Btn_On") || Enabled(form, "Btn_Off") || Enabled(form, "Btn_GetStatus"))));
            // SYSTEM is still unmounted after the SKU read fails.
            Assert.Contains("UNMOUNT SYSTEM", Device.Log());

            Device.Sku("6160STD000X00");
            Device.State();
            Assert.Equal(new[] { "This machine don't has heater" }, Device.Run(Program, form =>
                Assert.False(Enabled(form, "Btn_On") || Enabled(form, "Btn_Off") || Enabled(form, "Btn_GetStatus"))));
            Assert.Contains("UNMOUNT SYSTEM", Device.Log());
            // With a SKU but no heater, the program must stop before any GetHeaterPower call.
            Assert.DoesNotContain("GetHeaterPower", Device.Log());
        }

        [Fact]
        public void Get_Status_reads_the_heater_again()
        {
            Device.Sku("6160STD000H00");
            Device.State("HeaterPower=0");
            Device.Run(Program, form =>
            {
                // Rewriting the state while the form is open means ON can show only if the click
                // reads the heater again rather than reusing the value read at start.
                Device.State("HeaterPower=1");
                Device.Find<Button>(form, "Btn_GetStatus").PerformClick();
                Assert.True(Shown(form, "Lab_ON") && !Shown(form, "Lab_OFF"));
            });
        }

        [Fact]
        public void On_switches_the_heater_on()
        {
            Device.Sku("6160STD000H00");
            Device.State("HeaterPower=0");
            Device.Run(Program, form =>
            {
                Device.Find<Button>(form, "Btn_On").PerformClick();
                Assert.True(Shown(form, "Lab_ON") && !Shown(form, "Lab_OFF"));
                Assert.False(Enabled(form, "Btn_On"));
                Assert.True(Enabled(form, "Btn_Off"));
            });
            // The state file is read after the form has closed; the click stored the new power
            // there.
            Assert.Equal("1", Device.Get("HeaterPower"));
        }

        [Fact]
        public void Off_switches_the_heater_off()
        {
            Device.Sku("6160STD000H00");
            Device.State("HeaterPower=1");
            Device.Run(Program, form =>
            {
                Device.Find<Button>(form, "Btn_Off").PerformClick();
                Assert.True(Shown(form, "Lab_OFF") && !Shown(form, "Lab_ON"));
                Assert.False(Enabled(form, "Btn_Off"));
                Assert.True(Enabled(form, "Btn_On"));
            });
            Assert.Equal("0", Device.Get("HeaterPower"));
        }

        [Fact]
        public void A_device_that_refuses_leaves_the_labels()
        {
            Device.Sku("6160STD000H00");
            // HeaterResult=0 makes the set fail. The test expects the failure message twice,
            // Lab_Unknown shown and the stored power still 0.
            Device.State("HeaterPower=0", "HeaterResult=0");
            var messages = Device.Run(Program, form =>
            {
                Device.Find<Button>(form, "Btn_On").PerformClick();
                Assert.True(Shown(form, "Lab_Unknown") && !Shown(form, "Lab_ON") && !Shown(form, "Lab_OFF"));
            });
            Assert.Equal(new[] { "Failed to set Heater power", "Failed to set Heater power" }, messages);
            Assert.Equal("0", Device.Get("HeaterPower"));
        }

        [Fact]
        public void Texts_come_from_HeaterPower_xml_beside_the_exe()
        {
            Device.Sku("6160STD000H00");
            Device.State();
            // Texts runs under de-DE, and these assertions need the program to take the Lan_0407
            // section. Btn_Off has no entry, so its text OFF must stay.
            Device.Texts("HeaterPower.xml", "<Form><Lan_0407><Form1><Text>Heizung</Text><Label>"
                + "<label1>Heizung :</label1><Lab_OFF>AUS</Lab_OFF><Btn_On>EIN</Btn_On></Label></Form1></Lan_0407></Form>",
                () => Device.Run(Program, form =>
                {
                    Assert.Equal("Heizung", form.Text);
                    Assert.Equal("Heizung :", Device.Find<Label>(form, "label1").Text);
                    Assert.Equal("AUS", Device.Find<Label>(form, "Lab_OFF").Text);
                    Assert.Equal("EIN", Device.Find<Button>(form, "Btn_On").Text);
                    Assert.Equal("OFF", Device.Find<Button>(form, "Btn_Off").Text);
                }));
        }

        [Fact]
        public void A_large_screen_doubles_every_control()
        {
            Device.Sku("6160STD000H00");
            Device.State();
            Device.Run(Program, form =>
            {
                // This pins the 480-wide working area the expected bounds and font depend on, so a
                // different display fails here rather than at the bounds.
                Assert.Equal(480, Screen.PrimaryScreen.WorkingArea.Width);
                Assert.Equal(Screen.PrimaryScreen.WorkingArea.Size, form.Size);
                Button on = Device.Find<Button>(form, "Btn_On");
                Assert.Equal(new Rectangle(24, 340, 192, 78), on.Bounds);
                Assert.Equal(18F, on.Font.SizeInPoints);
            });
        }
    }
}
