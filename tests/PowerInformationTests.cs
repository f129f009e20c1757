/*
 * Runs PowerInformation in this process through Device.Run and checks its battery tab, timeout
 * settings, language file and response to a settings message. The local Run stops the form's
 * private timer in a finally block, even when an assertion throws. The battery test depends on
 * that timer: after it changes the device state, it pumps events with Device.Wait so the form
 * reads the state again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class PowerInformationTests
    {
        static readonly Assembly Program = typeof(PowerInformation.Form1).Assembly;
        /// <summary>
        /// This path is under HKEY_LOCAL_MACHINE, where both Device.Registry overloads open their
        /// keys.
        /// </summary>
        const string Timeouts = @"System\CurrentControlSet\Control\Power\Timeouts";

        /// <summary>Runs Main; the form's timer, which outlives the form, is stopped as it closes.</summary>
        static List<string> Run(Action<Form> act)
        {
            return Device.Run(Program, form =>
            {
                try
                {
                    act(form);
                }
                finally
                {
                    ((System.Windows.Forms.Timer)typeof(PowerInformation.Form1).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Enabled = false;
                }
            });
        }

        [Fact]
        public void Main_opens_the_form_only_on_the_right_terminal()
        {
            // With no DeviceCode line the program opens its form without a message box. The form
            // has no menu and fills the working area.
            Device.State();
            Form opened = null;
            Assert.Empty(Run(form =>
            {
                opened = form;
                Assert.Null(form.Menu);
                Assert.Equal(Screen.PrimaryScreen.WorkingArea.Size, form.Size);
            }));
            Assert.IsType<PowerInformation.Form1>(opened);

            Device.State("DeviceCode=CIPHER6100");
            // Any other device code gives only the Unsupported device message. Assert.Fail throws
            // if the form is ever handed to the callback.
            Assert.Equal(new[] { "Unsupported device" }, Run(form => Assert.Fail("opened")));
        }

        [Fact]
        public void Battery_tab_shows_the_device_and_follows_it()
        {
            // On mains power with 40 percent left and backup flag 2, the tab must show both
            // charging labels, a 40 bar, and a Low backup at 25.
            Device.State("ACLineStatus=1", "BatteryLifePercent=40", "BackupBatteryFlag=2");
            Run(form =>
            {
                Assert.True(Device.Find<Label>(form, "charging_lb").Visible);
                Assert.True(Device.Find<Label>(form, "recharging_state_lb").Visible);
                Assert.False(Device.Find<Label>(form, "battery_power_remaining_lb").Visible);
                Assert.Equal(40, Device.Find<ProgressBar>(form, "main_battery_pb").Value);
                Assert.Equal("40%", Device.Find<Label>(form, "battery_current_lb").Text);
                Assert.Equal(25, Device.Find<ProgressBar>(form, "backup_battery_pb").Value);
                Assert.Equal("Low", Device.Find<Label>(form, "backup_battery_state_lb").Text);

                Device.State("ACLineStatus=0", "BatteryLifePercent=90", "BackupBatteryFlag=4");
                // Events are pumped for 1.5 seconds so the timer can read the new state; backup
                // flag 4 must then show as Critical at 5.
                Device.Wait(1500);
                Assert.False(Device.Find<Label>(form, "charging_lb").Visible);
                Assert.True(Device.Find<Label>(form, "battery_power_remaining_lb").Visible);
                Assert.Equal("90%", Device.Find<Label>(form, "battery_current_lb").Text);
                Assert.Equal(5, Device.Find<ProgressBar>(form, "backup_battery_pb").Value);
                Assert.Equal("Critical", Device.Find<Label>(form, "backup_battery_state_lb").Text);

                // A battery percentage of 255 must show as an empty bar, not be put into the bar
                // as a value.
                Device.State("BatteryLifePercent=255");
                Device.Wait(1500);
                Assert.Equal(0, Device.Find<ProgressBar>(form, "main_battery_pb").Value);
            });
        }

        [Fact]
        public void Advanced_tab_edits_the_screen_off_timeouts()
        {
            Device.State();
            // 120 seconds must select the 2 min entry; 0 must leave the AC box unchecked and its
            // list disabled.
            Device.Registry(Timeouts, "BattSuspendTimeout", 120);
            Device.Registry(Timeouts, "ACSuspendTimeout", 0);
            Run(form =>
            {
                CheckBox battery = Device.Find<CheckBox>(form, "battery_cb"), external = Device.Find<CheckBox>(form, "external_cb");
                ComboBox batteryTimeout = Device.Find<ComboBox>(form, "battery_timeout_cb");
                ComboBox externalTimeout = Device.Find<ComboBox>(form, "external_timeout_cb");
                Assert.True(battery.Checked && batteryTimeout.Enabled);
                Assert.Equal("2 min", batteryTimeout.SelectedItem);
                Assert.False(external.Checked || externalTimeout.Enabled);

                // Changing CheckState raises the box's change events, and the test expects these
                // to enable or disable the list beside each box.
                external.CheckState = CheckState.Checked;
                Assert.True(externalTimeout.Enabled);
                externalTimeout.SelectedIndex = 5;
                battery.CheckState = CheckState.Unchecked;
                Assert.False(batteryTimeout.Enabled);
            });
            // These are checked after the form closes. The unchecked battery box is stored as 0,
            // and the sixth AC entry as 1800 seconds. The log must end with the power manager's
            // reload event being set and its handle closed.
            Assert.Equal(0, Device.Registry(Timeouts, "BattSuspendTimeout"));
            Assert.Equal(1800, Device.Registry(Timeouts, "ACSuspendTimeout"));
            Assert.EndsWith("coredll EventModify PowerManager/ReloadActivityTimeouts 3\ncoredll CloseHandle PowerManager/ReloadActivityTimeouts\n", Device.Log());
        }

        [Fact]
        public void Texts_come_from_PowerInformation_xml_with_english_as_fallback()
        {
            // Backup flag 2 puts the low text on the backup label. The file has only a Lan_0409
            // section while Texts runs under de-DE, so the program must fall back to that section.
            Device.State("BackupBatteryFlag=2");
            Device.Registry(Timeouts, "BattSuspendTimeout", 0);
            Device.Registry(Timeouts, "ACSuspendTimeout", 0);
            Device.Texts("PowerInformation.xml", "<Form><Lan_0409><Form1><Text>Strom</Text><Label><main_battery_lb>Akku:</main_battery_lb>"
                + "<backup_battery_state_lb><low>Schwach</low></backup_battery_state_lb></Label><ComboBox>"
                + "<battery_timeout_cb><i>1</i><i>2</i></battery_timeout_cb><external_timeout_cb><i>7</i><i>8</i><i>9</i></external_timeout_cb>"
                + "</ComboBox><TabControl><tabControl1><p>Akku</p><p>Mehr</p></tabControl1></TabControl></Form1></Lan_0409></Form>",
                () => Run(form =>
                {
                    Assert.Equal("Strom", form.Text);
                    Assert.Equal("Akku:", Device.Find<Label>(form, "main_battery_lb").Text);
                    Assert.Equal("Schwach", Device.Find<Label>(form, "backup_battery_state_lb").Text);
                    // The i elements replace each list's items. With ACSuspendTimeout at 0, the
                    // external list must select its last item, 9.
                    Assert.Equal(new object[] { "1", "2" }, Device.Find<ComboBox>(form, "battery_timeout_cb").Items.Cast<object>());
                    Assert.Equal("9", Device.Find<ComboBox>(form, "external_timeout_cb").SelectedItem);
                    TabControl tabs = Device.Find<TabControl>(form, "tabControl1");
                    Assert.Equal("Akku", tabs.TabPages[0].Text);
                    Assert.Equal("Mehr", tabs.TabPages[1].Text);
                }));
        }

        [Fact]
        public void A_settings_change_docks_the_tabs_to_the_form()
        {
            Device.State();
            Run(form =>
            {
                TabControl tabs = Device.Find<TabControl>(form, "tabControl1");
                Assert.Equal(DockStyle.None, tabs.Dock);
                // Nothing sends the private message window messages, so its protected WndProc is
                // called by reflection. The args array carries the ref Message; 0x1A must make the
                // tabs fill the form.
                object player = typeof(PowerInformation.Form1).GetField("msgPump", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                object[] args = { new Microsoft.WindowsCE.Forms.Message { Msg = 0x1A } };
                player.GetType().GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(player, args);
                Assert.Equal(DockStyle.Fill, tabs.Dock);
            });
        }
    }
}
