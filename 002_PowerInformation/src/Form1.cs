/*
 * Shows the state of the device's main and backup batteries and lets the user choose screen-off
 * timeouts for battery power and for external power. On load the form takes translated texts from
 * an XML file next to the executable. It then reads the two timeout values from the registry into
 * the check boxes and combo boxes, and shows a first power reading. The same display steps run
 * again every second from the timer. Each combo box position maps to a number of seconds through
 * paired switch tables, so each pair of conversion methods must agree with the other and with the
 * item lists. When the form closes, the chosen values are written back to the registry and a named
 * event is set once the write is done.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Globalization;
using Microsoft.Win32;
namespace PowerInformation
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// Form1_Closed uses this to create or open a named auto-reset event, initially unsignaled,
        /// which it signals once the new timeouts are stored.
        /// </summary>
        [DllImport("coredll.dll")]
        internal static extern IntPtr CreateEvent(      
            IntPtr EventAttributes,  // SD
            bool ManualReset,       // reset type     
            bool InitialState,      // initial state
            string Name);           // object name

        [DllImport("coredll.dll")]
        internal static extern
        bool EventModify(IntPtr hEvent, uint flag);

        [DllImport("coredll.dll")]
        internal static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Operation codes for EventModify; Form1_Closed passes event_set to signal the event.
        /// </summary>
        private const int event_pulse = 1;
        private const int event_reset = 2;
        private const int event_set = 3;


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private TabControl tabControl1;
        private TabPage battery_page;
        private Label backup_battery_state_lb;
        private Label backup_battery_power_level_lb;
        private Label battery_power_remaining_lb;
        private Label battery_current_lb;
        private ProgressBar backup_battery_pb;
        private ProgressBar main_battery_pb;
        private Label back_battery_lb;
        private TabPage advanced_page;
        private Label main_battery_lb;
        private Label charging_lb;
        private Label battery_type_lb;
        private Label recharging_state_lb;
        private CheckBox battery_cb;
        private Label on_battery_power_lb;
        private ComboBox external_timeout_cb;
        private Label external_timeout_lb;
        private ComboBox battery_timeout_cb;
        private CheckBox external_cb;
        private Label on_external_pwer_lb;
        private Label battery_timeout_lb;
        /// <summary>
        /// Drives the one-second refresh of the power display; Form1_Load enables it as its last
        /// step.
        /// </summary>
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// The localization file is looked for in the same folder as the executing assembly, and
        /// Form1_Load calls XmlLang only when this file exists.
        /// </summary>
        System.IO.FileInfo lang_f = new System.IO.FileInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\PowerInformation.xml");
        /// <summary>
        /// Backup battery state texts that TransBackupBatteryLevel writes to the state label;
        /// XmlLang may replace these defaults before the first reading.
        /// </summary>
        string unknown_str = "Unknown";
        string low_str = "Low";
        string critical_str = "Critical";
        string high_str = "High";
        MSGPlayer msgPump;
        
		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Built after InitializeComponent so that the form and its controls already exist when
            // it receives this form.
            msgPump = new MSGPlayer(this);
            msgPump.Text = "PowerInformation";
		}

        /// <summary>
        /// Declared as a class rather than a struct, so passing it to GetSystemPowerStatusEx2 lets
        /// the native call fill the fields of this very object. The field order and sizes must
        /// match the native layout, because Marshal.SizeOf of this class is passed as the buffer
        /// length.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SYSTEM_POWER_STATUS_EX2
        {
            public byte ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte Reserved1;
            public UInt32 BatteryLifeTime;
            public UInt32 BatteryFullLifeTime;
            public byte Reserved2;
            public byte BackupBatteryFlag;
            public byte BackupBatteryLifePercent;
            public byte Reserved3;
            public UInt32 BackupBatteryLifeTime;
            public UInt32 BackupBatteryFullLifeTime;
            public UInt32 BatteryVoltage;
            public UInt32 BatteryCurrent;
            public UInt32 BatteryAverageCurrent;
            public UInt32 BatteryAverageInterval;
            public UInt32 BatterymAHourConsumed;
            public UInt32 BatteryTemperature;
            public UInt32 BackupBatteryVoltage;
            public byte BatteryChemistry;
        }

        /// <summary>
        /// Passing true as the last argument asks for the latest readings from the driver instead
        /// of cached values.
        /// </summary>
        [DllImport("coredll")]
        private static extern UInt32 GetSystemPowerStatusEx2(SYSTEM_POWER_STATUS_EX2 lpSystemPowerStatus, UInt32 dwLen, bool fUpdate);

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			// Designer components are released only on explicit disposal, not from a finalizer
			// call.
			if (disposing && components != null)
			{
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.battery_page = new System.Windows.Forms.TabPage();
            this.backup_battery_power_level_lb = new System.Windows.Forms.Label();
            this.backup_battery_state_lb = new System.Windows.Forms.Label();
            this.battery_power_remaining_lb = new System.Windows.Forms.Label();
            this.battery_current_lb = new System.Windows.Forms.Label();
            this.back_battery_lb = new System.Windows.Forms.Label();
            this.charging_lb = new System.Windows.Forms.Label();
            this.battery_type_lb = new System.Windows.Forms.Label();
            this.recharging_state_lb = new System.Windows.Forms.Label();
            this.main_battery_lb = new System.Windows.Forms.Label();
            this.backup_battery_pb = new System.Windows.Forms.ProgressBar();
            this.main_battery_pb = new System.Windows.Forms.ProgressBar();
            this.advanced_page = new System.Windows.Forms.TabPage();
            this.external_timeout_cb = new System.Windows.Forms.ComboBox();
            this.external_timeout_lb = new System.Windows.Forms.Label();
            this.battery_timeout_cb = new System.Windows.Forms.ComboBox();
            this.external_cb = new System.Windows.Forms.CheckBox();
            this.on_external_pwer_lb = new System.Windows.Forms.Label();
            this.battery_timeout_lb = new System.Windows.Forms.Label();
            this.battery_cb = new System.Windows.Forms.CheckBox();
            this.on_battery_power_lb = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.battery_page.SuspendLayout();
            this.advanced_page.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.battery_page);
            this.tabControl1.Controls.Add(this.advanced_page);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(235, 267);
            this.tabControl1.TabIndex = 0;
            // 
            // battery_page
            // 
            this.battery_page.Controls.Add(this.backup_battery_power_level_lb);
            this.battery_page.Controls.Add(this.backup_battery_state_lb);
            this.battery_page.Controls.Add(this.battery_power_remaining_lb);
            this.battery_page.Controls.Add(this.battery_current_lb);
            this.battery_page.Controls.Add(this.back_battery_lb);
            this.battery_page.Controls.Add(this.charging_lb);
            this.battery_page.Controls.Add(this.battery_type_lb);
            this.battery_page.Controls.Add(this.recharging_state_lb);
            this.battery_page.Controls.Add(this.main_battery_lb);
            this.battery_page.Controls.Add(this.backup_battery_pb);
            this.battery_page.Controls.Add(this.main_battery_pb);
            this.battery_page.Location = new System.Drawing.Point(4, 25);
            this.battery_page.Name = "battery_page";
            this.battery_page.Size = new System.Drawing.Size(227, 238);
            this.battery_page.Text = "Battery";
            this.battery_page.Click += new System.EventHandler(this.battery_page_Click);
            // 
            // backup_battery_power_level_lb
            // 
            this.backup_battery_power_level_lb.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.backup_battery_power_level_lb.Location = new System.Drawing.Point(13, 109);
            this.backup_battery_power_level_lb.Name = "backup_battery_power_level_lb";
            this.backup_battery_power_level_lb.Size = new System.Drawing.Size(145, 20);
            this.backup_battery_power_level_lb.Text = "Battery power level:";
            // 
            // backup_battery_state_lb
            // 
            this.backup_battery_state_lb.Location = new System.Drawing.Point(90, 147);
            this.backup_battery_state_lb.Name = "backup_battery_state_lb";
            this.backup_battery_state_lb.Size = new System.Drawing.Size(62, 19);
            this.backup_battery_state_lb.Text = "Unknown";
            // 
            // battery_power_remaining_lb
            // 
            this.battery_power_remaining_lb.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.battery_power_remaining_lb.Location = new System.Drawing.Point(13, 24);
            this.battery_power_remaining_lb.Name = "battery_power_remaining_lb";
            this.battery_power_remaining_lb.Size = new System.Drawing.Size(176, 20);
            this.battery_power_remaining_lb.Text = "Battery power remaining:";
            this.battery_power_remaining_lb.Visible = false;
            // 
            // battery_current_lb
            // 
            this.battery_current_lb.Location = new System.Drawing.Point(90, 66);
            this.battery_current_lb.Name = "battery_current_lb";
            this.battery_current_lb.Size = new System.Drawing.Size(48, 20);
            this.battery_current_lb.Text = "label2";
            // 
            // back_battery_lb
            // 
            this.back_battery_lb.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.back_battery_lb.Location = new System.Drawing.Point(13, 89);
            this.back_battery_lb.Name = "back_battery_lb";
            this.back_battery_lb.Size = new System.Drawing.Size(129, 20);
            this.back_battery_lb.Text = "Backup battery:";
            // 
            // charging_lb
            // 
            this.charging_lb.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.charging_lb.Location = new System.Drawing.Point(130, 24);
            this.charging_lb.Name = "charging_lb";
            this.charging_lb.Size = new System.Drawing.Size(90, 20);
            this.charging_lb.Text = "Charging";
            this.charging_lb.Visible = false;
            // 
            // battery_type_lb
            // 
            this.battery_type_lb.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.battery_type_lb.Location = new System.Drawing.Point(130, 4);
            this.battery_type_lb.Name = "battery_type_lb";
            this.battery_type_lb.Size = new System.Drawing.Size(90, 20);
            this.battery_type_lb.Text = "LiIon";
            // 
            // recharging_state_lb
            // 
            this.recharging_state_lb.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.recharging_state_lb.Location = new System.Drawing.Point(13, 24);
            this.recharging_state_lb.Name = "recharging_state_lb";
            this.recharging_state_lb.Size = new System.Drawing.Size(139, 20);
            this.recharging_state_lb.Text = "Recharging state:";
            // 
            // main_battery_lb
            // 
            this.main_battery_lb.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.main_battery_lb.Location = new System.Drawing.Point(13, 4);
            this.main_battery_lb.Name = "main_battery_lb";
            this.main_battery_lb.Size = new System.Drawing.Size(120, 20);
            this.main_battery_lb.Text = "Main battery:";
            // 
            // backup_battery_pb
            // 
            this.backup_battery_pb.Location = new System.Drawing.Point(25, 129);
            this.backup_battery_pb.Name = "backup_battery_pb";
            this.backup_battery_pb.Size = new System.Drawing.Size(164, 15);
            // 
            // main_battery_pb
            // 
            this.main_battery_pb.Location = new System.Drawing.Point(25, 48);
            this.main_battery_pb.Name = "main_battery_pb";
            this.main_battery_pb.Size = new System.Drawing.Size(164, 15);
            // 
            // advanced_page
            // 
            this.advanced_page.Controls.Add(this.external_timeout_cb);
            this.advanced_page.Controls.Add(this.external_timeout_lb);
            this.advanced_page.Controls.Add(this.battery_timeout_cb);
            this.advanced_page.Controls.Add(this.external_cb);
            this.advanced_page.Controls.Add(this.on_external_pwer_lb);
            this.advanced_page.Controls.Add(this.battery_timeout_lb);
            this.advanced_page.Controls.Add(this.battery_cb);
            this.advanced_page.Controls.Add(this.on_battery_power_lb);
            this.advanced_page.Location = new System.Drawing.Point(4, 25);
            this.advanced_page.Name = "advanced_page";
            this.advanced_page.Size = new System.Drawing.Size(227, 238);
            this.advanced_page.Text = "Advanced";
            // 
            // external_timeout_cb
            // 
            this.external_timeout_cb.Location = new System.Drawing.Point(160, 93);
            this.external_timeout_cb.Name = "external_timeout_cb";
            this.external_timeout_cb.Size = new System.Drawing.Size(64, 23);
            this.external_timeout_cb.TabIndex = 7;
            // 
            // external_timeout_lb
            // 
            this.external_timeout_lb.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.external_timeout_lb.Location = new System.Drawing.Point(39, 93);
            this.external_timeout_lb.Name = "external_timeout_lb";
            this.external_timeout_lb.Size = new System.Drawing.Size(126, 40);
            this.external_timeout_lb.Text = "Turn off screen if device not used for";
            this.external_timeout_lb.ParentChanged += new System.EventHandler(this.external_timeout_lb_ParentChanged);
            // 
            // battery_timeout_cb
            // 
            this.battery_timeout_cb.Location = new System.Drawing.Point(160, 29);
            this.battery_timeout_cb.Name = "battery_timeout_cb";
            this.battery_timeout_cb.Size = new System.Drawing.Size(64, 23);
            this.battery_timeout_cb.TabIndex = 3;
            // 
            // external_cb
            // 
            this.external_cb.Location = new System.Drawing.Point(13, 96);
            this.external_cb.Name = "external_cb";
            this.external_cb.Size = new System.Drawing.Size(20, 20);
            this.external_cb.TabIndex = 5;
            // 
            // on_external_pwer_lb
            // 
            this.on_external_pwer_lb.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.on_external_pwer_lb.Location = new System.Drawing.Point(13, 69);
            this.on_external_pwer_lb.Name = "on_external_pwer_lb";
            this.on_external_pwer_lb.Size = new System.Drawing.Size(211, 28);
            this.on_external_pwer_lb.Text = "On external power:";
            // 
            // battery_timeout_lb
            // 
            this.battery_timeout_lb.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.battery_timeout_lb.Location = new System.Drawing.Point(39, 29);
            this.battery_timeout_lb.Name = "battery_timeout_lb";
            this.battery_timeout_lb.Size = new System.Drawing.Size(126, 40);
            this.battery_timeout_lb.Text = "Turn off screen if device not used for";
            // 
            // battery_cb
            // 
            this.battery_cb.Location = new System.Drawing.Point(13, 32);
            this.battery_cb.Name = "battery_cb";
            this.battery_cb.Size = new System.Drawing.Size(20, 20);
            this.battery_cb.TabIndex = 1;
            // 
            // on_battery_power_lb
            // 
            this.on_battery_power_lb.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.on_battery_power_lb.Location = new System.Drawing.Point(13, 9);
            this.on_battery_power_lb.Name = "on_battery_power_lb";
            this.on_battery_power_lb.Size = new System.Drawing.Size(166, 24);
            this.on_battery_power_lb.Text = "On battery power:";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Controls.Add(this.tabControl1);
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.Text = "Power Information";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Closed += new System.EventHandler(this.Form1_Closed);
            this.tabControl1.ResumeLayout(false);
            this.battery_page.ResumeLayout(false);
            this.advanced_page.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Turns the backup battery flag into a progress bar value and sets the state label as a
        /// side effect. Flag 1 gives 100 and the high text, 2 gives 25 and the low text, and 4
        /// gives 5 and the critical text. Flag 255 gives 0 and the unknown text. Any other flag,
        /// including a combination of bits, returns 0 and leaves the label as it was.
        /// </summary>
        private UInt32 TransBackupBatteryLevel(byte BackupBatteryFlag)
        {
            UInt32 percent = 0;
            switch (BackupBatteryFlag)
            {
                case 1:
                    percent = 100;
                    backup_battery_state_lb.Text = high_str;
                    break;
                case 2:
                    percent = 25;
                    backup_battery_state_lb.Text = low_str;
                    break;
                case 4:
                    percent = 5;
                    backup_battery_state_lb.Text = critical_str;
                    break;
                case 255:
                    percent = 0;
                    backup_battery_state_lb.Text = unknown_str;
                    break;
                default:
                    break;

            }
            return percent;
        }
        /// <summary>
        /// Applies translated texts from the XML file. The section name is the current culture's
        /// LCID as four hex digits, so 1033 becomes Lan_0409, and 0409 is used when no section
        /// exists for the culture. Each element is looked up on its own, and a missing element
        /// leaves that control's existing text.
        /// </summary>
        public void XmlLang()
        {
            XmlDocument doc = new XmlDocument();  // Create an XML document object
            // Load sits outside the try, so a missing or malformed file throws to the caller
            // instead of being swallowed by the empty catch.
            doc.Load(lang_f.FullName);  // Load the XML document from the specified file
            string lang = String.Format("{0:X4}", System.Globalization.CultureInfo.CurrentCulture.LCID);
            try
            {
                // Only the presence of the section is checked here; every later lookup rebuilds
                // its path from lang.
                XmlNode node = doc.SelectSingleNode("//Form//Lan_" + lang);
                if (node == null)
                {
                    lang = "0409";
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Text");
                if (node != null)
                {
                    this.Text = node.InnerText;
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//main_battery_lb");
                if (node != null)
                {
                    main_battery_lb.Text = node.InnerText;
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//battery_type_lb");
                if (node != null)
                {
                    battery_type_lb.Text = node.InnerText;
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//battery_power_remaining_lb");
                if (node != null)
                {
                    battery_power_remaining_lb.Text = node.InnerText;
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//recharging_state_lb");
                if (node != null)
                {
                    recharging_state_lb.Text = node.InnerText;
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//charging_lb");
                if (node != null)
                {
                    charging_lb.Text = node.InnerText;
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//back_battery_lb");
                if (node != null)
                {
                    back_battery_lb.Text = node.InnerText;
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//backup_battery_power_level_lb");
                if (node != null)
                {
                    backup_battery_power_level_lb.Text = node.InnerText;
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//backup_battery_state_lb//unknown");
                if (node != null)
                {
                    unknown_str = node.InnerText;
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//backup_battery_state_lb//low");
                if (node != null)
                {
                    low_str = node.InnerText;
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//backup_battery_state_lb//critical");
                if (node != null)
                {
                    critical_str = node.InnerText;
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//backup_battery_state_lb//high");
                if (node != null)
                {
                    high_str = node.InnerText;
                }


                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//on_battery_power_lb");
                if (node != null)
                {
                    on_battery_power_lb.Text = node.InnerText;
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//battery_timeout_lb");
                if (node != null)
                {
                    battery_timeout_lb.Text = node.InnerText;
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//on_external_pwer_lb");
                if (node != null)
                {
                    on_external_pwer_lb.Text = node.InnerText;
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//Label//external_timeout_lb");
                if (node != null)
                {
                    external_timeout_lb.Text = node.InnerText;
                }

                // Combo box items are added from each child of the node, in document order. The
                // selected position later turns into seconds by index, so a translated list must
                // keep the same order and count as the defaults in Form1_Load.
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//ComboBox//battery_timeout_cb");
                // The null check sits in the loop condition, so a missing list adds nothing and
                // Form1_Load then supplies the defaults.
                for (int i = 0; node != null && i < node.ChildNodes.Count; i++)
                {
                    battery_timeout_cb.Items.Add(node.ChildNodes[i].InnerText);
                }
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//ComboBox//external_timeout_cb");
                for (int i = 0; node != null && i < node.ChildNodes.Count; i++)
                {
                    external_timeout_cb.Items.Add(node.ChildNodes[i].InnerText);
                }
                // The first two children give the two tab titles. If there are fewer than two, the
                // indexer throws, and the empty catch ends localization with the earlier texts
                // already applied.
                node = doc.SelectSingleNode("//Form//Lan_" + lang + "//Form1//TabControl//tabControl1");
                if (node != null)
                {
                    tabControl1.TabPages[0].Text = node.ChildNodes[0].InnerText;
                }

                if (node != null)
                {
                    tabControl1.TabPages[1].Text = node.ChildNodes[1].InnerText;
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Adjusts the layout, localizes the texts, restores the saved timeouts, shows the first
        /// power reading, then wires the change handlers and starts polling.
        /// </summary>
        private void Form1_Load(object sender, System.EventArgs e)
        {
            OperatingSystem osInfo = new OperatingSystem(Environment.OSVersion.Platform,
                                                         Environment.OSVersion.Version);
            Version version         = osInfo.Version;
            // On a major version above 5 the main menu is removed and the form takes the screen's
            // working area; on older versions the tab control is docked to fill the form instead.
            if (version.Major > 5)
            {
                this.Menu = null;
                this.mainMenu1.Dispose();
                this.Size = Screen.PrimaryScreen.WorkingArea.Size;
            }
            else
            {
                // Docks the tabControl to the Form's display area.
                tabControl1.Dock = DockStyle.Fill;
                // Sets the size of the tab control.
                tabControl1.Size = this.Size;
            }
            
            
            if (lang_f.Exists)
            {
                XmlLang();
            }
            // Defaults are added only when XmlLang added no items, so a translated list replaces
            // them entirely instead of adding to them.
            if (battery_timeout_cb.Items.Count == 0)
            {
                //language
                battery_timeout_cb.Items.Add("1 min");
                battery_timeout_cb.Items.Add("2 min");
                battery_timeout_cb.Items.Add("3 min");
                battery_timeout_cb.Items.Add("4 min");
                battery_timeout_cb.Items.Add("5 min");
            }
            if (external_timeout_cb.Items.Count == 0)
            {
                external_timeout_cb.Items.Add("1 min");
                external_timeout_cb.Items.Add("2 min");
                external_timeout_cb.Items.Add("5 min");
                external_timeout_cb.Items.Add("10 min");
                external_timeout_cb.Items.Add("15 min");
                external_timeout_cb.Items.Add("30 min");
            }
            RegistryKey hklmRegistryKey = null;
            RegistryKey ctrlpanelRegistryKey = null;

            hklmRegistryKey = Registry.LocalMachine;
            // Opened for writing; Form1_Closed opens the same key again and writes the same two
            // value names.
            ctrlpanelRegistryKey = hklmRegistryKey.OpenSubKey(@"System\CurrentControlSet\Control\Power\Timeouts", true);

            // A missing value comes back as null, and Convert.ToInt32 turns null into 0, which the
            // code treats as the timeout being off.
            int battery_timeout = Convert.ToInt32(ctrlpanelRegistryKey.GetValue("BattSuspendTimeout"));
            int external_timeout = Convert.ToInt32(ctrlpanelRegistryKey.GetValue("ACSuspendTimeout"));

            // A positive value ticks the box and selects the matching item; a value not in the
            // table, such as 150, leaves the selection unchanged.
            if (battery_timeout > 0)
            {
                battery_cb.Checked = true;
                battery_timeout_cb.Enabled = true;
                RegistryToBatteryTimeout(battery_timeout);
            }
            else
            {
                // When the timeout is off, a default item is still selected so the list shows a
                // value if the user enables it: index 0 (60 s) for battery and index 2 (300 s) for
                // external power.
                battery_cb.Checked = false;
                battery_timeout_cb.Enabled = false;
                battery_timeout_cb.SelectedIndex = 0;
            }

            if (external_timeout > 0)
            {
                external_cb.Checked = true;
                external_timeout_cb.Enabled = true;
                RegistryToExternalTimeout(external_timeout);
            }
            else
            {
                external_cb.Checked = false;
                external_timeout_cb.Enabled = false;
                external_timeout_cb.SelectedIndex = 2;
            }
            ctrlpanelRegistryKey.Close();
            hklmRegistryKey.Close();
            
            SYSTEM_POWER_STATUS_EX2 systemPower = new SYSTEM_POWER_STATUS_EX2();
            // Same query as timer_Tick, so a reading appears at once instead of after the first
            // one-second tick.
            GetSystemPowerStatusEx2(systemPower, (UInt32)Marshal.SizeOf(systemPower), true);


            // An ACLineStatus of 1 means external power is connected. The charging texts then
            // replace the remaining-power text, which sits at the same position, 13,24.
            if (systemPower.ACLineStatus == 0x01)
            {
                charging_lb.Visible = true;
                recharging_state_lb.Visible = true;
                battery_power_remaining_lb.Visible = false;
            }
            else
            {
                charging_lb.Visible = false;
                recharging_state_lb.Visible = false;
                battery_power_remaining_lb.Visible = true;
            }
            
            // Values above 100 become 0 because the progress bar accepts only its default 0 to 100
            // range.
            main_battery_pb.Value = systemPower.BatteryLifePercent <= 100 ? systemPower.BatteryLifePercent : 0;
            backup_battery_pb.Value = (int)TransBackupBatteryLevel(systemPower.BackupBatteryFlag);
            // The text shows the raw byte, without the clamp applied to the bar.
            battery_current_lb.Text = systemPower.BatteryLifePercent.ToString() + "%";


            // Handlers are attached after the initial Checked values are set, so loading does not
            // run them; the combo boxes were enabled or disabled directly above.
            battery_cb.CheckStateChanged += new EventHandler(battery_cb_CheckStateChanged);
            external_cb.CheckStateChanged += new EventHandler(external_cb_CheckStateChanged);


            timer.Interval = 1000; // 1 second
            timer.Tick += new EventHandler(timer_Tick);
            timer.Enabled = true;
        }

        /// <summary>
        /// Keeps the external timeout list usable only while its check box is ticked.
        /// </summary>
        private void external_cb_CheckStateChanged(object sender, EventArgs e)
        {
            if (external_cb.Checked)
            {
                external_timeout_cb.Enabled = true;
            }
            else
            {
                external_timeout_cb.Enabled = false;
            }
        }

        /// <summary>
        /// Keeps the battery timeout list usable only while its check box is ticked.
        /// </summary>
        private void battery_cb_CheckStateChanged(object sender, EventArgs e)
        {
            if (battery_cb.Checked)
            {
                battery_timeout_cb.Enabled = true;
            }
            else
            {
                battery_timeout_cb.Enabled = false;
            }
            

        }

        /// <summary>
        /// Maps stored seconds to a battery list position, the reverse of BatteryTimeoutToRegistry;
        /// for example, 180 selects index 2. A value not in the table changes nothing.
        /// </summary>
        private void RegistryToBatteryTimeout(int seconds)
        {
            switch (seconds)
            {
                case 60: battery_timeout_cb.SelectedIndex = 0;break;
                case 120: battery_timeout_cb.SelectedIndex = 1; break;
                case 180: battery_timeout_cb.SelectedIndex = 2; break;
                case 240: battery_timeout_cb.SelectedIndex = 3; break;
                case 300: battery_timeout_cb.SelectedIndex = 4; break;
            }
        }
        /// <summary>
        /// Maps stored seconds to an external list position, the reverse of
        /// ExternalTimeoutToRegistry; for example, 300 selects index 2 and 1800 selects index 5.
        /// </summary>
        private void RegistryToExternalTimeout(int seconds)
        {
            switch (seconds)
            {
                case 60: external_timeout_cb.SelectedIndex = 0;break;
                case 120: external_timeout_cb.SelectedIndex = 1; break;
                case 300: external_timeout_cb.SelectedIndex = 2; break;
                case 600: external_timeout_cb.SelectedIndex = 3; break;
                case 900: external_timeout_cb.SelectedIndex = 4; break;
                case 1800: external_timeout_cb.SelectedIndex = 5; break;
            }
        }
        /// <summary>
        /// Repeats the load-time reading on every tick: a new status object is filled, then the
        /// charging labels, both bars and the percentage text are updated.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            SYSTEM_POWER_STATUS_EX2 systemPower = new SYSTEM_POWER_STATUS_EX2();
            GetSystemPowerStatusEx2(systemPower, (UInt32)Marshal.SizeOf(systemPower), true);


            if (systemPower.ACLineStatus == 0x01)
            {
                charging_lb.Visible = true;
                recharging_state_lb.Visible = true;
                battery_power_remaining_lb.Visible = false;
            }
            else
            {
                charging_lb.Visible = false;
                recharging_state_lb.Visible = false;
                battery_power_remaining_lb.Visible = true;
            }
            main_battery_pb.Value = systemPower.BatteryLifePercent <= 100 ? systemPower.BatteryLifePercent : 0;
            backup_battery_pb.Value = (int)TransBackupBatteryLevel(systemPower.BackupBatteryFlag);
            battery_current_lb.Text = systemPower.BatteryLifePercent.ToString() + "%";
        }

        /// <summary>
        /// Converts a battery list position to seconds; for example, index 3 gives 240, and any
        /// index outside 0 to 4 gives 0.
        /// </summary>
        private int BatteryTimeoutToRegistry(int index)
        {
            int data = 0;
            switch (index)
            {
                case 0: data = 60; break;
                case 1: data = 120; break;
                case 2: data = 180; break;
                case 3: data = 240; break;
                case 4: data = 300; break;
            }
            return data;
        }
        /// <summary>
        /// Converts an external list position to seconds; for example, index 2 gives 300 and index
        /// 5 gives 1800, and any other index gives 0.
        /// </summary>
        private int ExternalTimeoutToRegistry(int index)
        {
            int data = 0;

            switch (index)
            {
                case 0: data = 60; break;
                case 1: data = 120; break;
                case 2: data = 300; break;
                case 3: data = 600; break;
                case 4: data = 900; break;
                case 5: data = 1800; break;
            }
            return data;
        }
        /// <summary>
        /// Saves the timeouts when the form closes. An unticked box writes 0, and a ticked box with
        /// a selection writes that item's seconds. A ticked box with no selection leaves the stored
        /// value untouched.
        /// </summary>
        private void Form1_Closed(object sender, System.EventArgs e)
        {
            IntPtr hEvent = System.IntPtr.Zero;
            hEvent = CreateEvent(System.IntPtr.Zero, false, false, "PowerManager/ReloadActivityTimeouts");
            RegistryKey hklmRegistryKey = null;
            RegistryKey ctrlpanelRegistryKey = null;

            hklmRegistryKey = Registry.LocalMachine;
            ctrlpanelRegistryKey = hklmRegistryKey.OpenSubKey(@"System\CurrentControlSet\Control\Power\Timeouts", true);
            if (battery_cb.Checked && battery_timeout_cb.SelectedIndex >= 0)
            {
                ctrlpanelRegistryKey.SetValue("BattSuspendTimeout", BatteryTimeoutToRegistry(battery_timeout_cb.SelectedIndex), Microsoft.Win32.RegistryValueKind.DWord);
            }
            else if (!battery_cb.Checked)
            {
                ctrlpanelRegistryKey.SetValue("BattSuspendTimeout", 0, Microsoft.Win32.RegistryValueKind.DWord);
            }
            if (external_cb.Checked && external_timeout_cb.SelectedIndex >= 0)
            {
                ctrlpanelRegistryKey.SetValue("ACSuspendTimeout", ExternalTimeoutToRegistry(external_timeout_cb.SelectedIndex), Microsoft.Win32.RegistryValueKind.DWord);
            }
            else if (!external_cb.Checked)
            {
                ctrlpanelRegistryKey.SetValue("ACSuspendTimeout", 0, Microsoft.Win32.RegistryValueKind.DWord);
            }
            // Flushing and closing come before the event is set, so the new values are already
            // stored when the event is signaled.
            ctrlpanelRegistryKey.Flush();
            hklmRegistryKey.Flush();
            ctrlpanelRegistryKey.Close();
            hklmRegistryKey.Close();
            // Passing event_set (3) signals the named event, and the handle is closed right after.
            EventModify(hEvent, event_set);
            CloseHandle(hEvent);
        }
        /// <summary>
        /// For primary screen widths of 640, 480, 320 or 240, the tab control is docked to fill the
        /// form and resized to match it; any other width leaves the layout unchanged.
        /// </summary>
        public void RotateForm()
        {
            if (Screen.PrimaryScreen.Bounds.Width == 640)
            {
                // Docks the tabControl to the Form's display area.
                this.tabControl1.Dock = DockStyle.Fill;
                // Sets the size of the tab control.
                this.tabControl1.Size = this.Size;
                return;
            }
            if (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width == 480)
            {
                // Docks the tabControl to the Form's display area.
                this.tabControl1.Dock = DockStyle.Fill;
                // Sets the size of the tab control.
                this.tabControl1.Size = this.Size;
                return;
            }
            if (Screen.PrimaryScreen.Bounds.Width == 320)
            {
                // Docks the tabControl to the Form's display area.
                this.tabControl1.Dock = DockStyle.Fill;
                // Sets the size of the tab control.
                this.tabControl1.Size = this.Size;
                return;
            }
            
            if (Screen.PrimaryScreen.Bounds.Width == 240)
            {
                // Docks the tabControl to the Form's display area.
                this.tabControl1.Dock = DockStyle.Fill;
                // Sets the size of the tab control.
                this.tabControl1.Size = this.Size;
                return;
            }
        }
        private void external_timeout_lb_ParentChanged(object sender, EventArgs e)
        {

        }

        private void battery_page_Click(object sender, EventArgs e)
        {

        }
        

	}
}
