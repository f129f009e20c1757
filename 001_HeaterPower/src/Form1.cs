/*
 * Shows and switches a device heater's power from a small form. Construction applies localized
 * texts from an XML file beside the executable and then picks a platform. Loading mounts the
 * SYSTEM volume through an external helper, reads a SKU record, unmounts the volume, and goes on
 * only if the SKU marks a heater. The buttons call a native set or get routine, taken from one of
 * two DLLs according to _PlatformID. CheckHeaterPower turns the value read into which of three
 * overlapping status labels is visible and which of ON or OFF is enabled.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;

using Microsoft.WindowsCE.Forms;
using Microsoft.Win32;

namespace HeaterPower
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button Btn_Off;
		private System.Windows.Forms.Button Btn_On;
		/// <summary>
		/// Lab_ON, Lab_OFF and Lab_Unknown share the same location and size, so the code shows
		/// exactly one of them at a time through Visible.
		/// </summary>
		private System.Windows.Forms.Label Lab_ON;
		private System.Windows.Forms.Label Lab_OFF;
		private System.Windows.Forms.Button Btn_GetStatus;
		private System.Windows.Forms.Label Lab_Unknown;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.MainMenu mainMenu1;

		public enum PlatformIDEnum
		{
			UnKnow = 0,
			CE = 1,
			WM = 2,
			TAURUS_TARGET = 3
		}
		

		/// <summary>
		/// Holds UnKnow (0) until CheckOS runs. Every value other than WM, UnKnow included, sends
		/// the heater calls to SystemCE.dll.
		/// </summary>
		private PlatformIDEnum _PlatformID;

		#region "Heat Power SystemMobile"
		[DllImport("SystemMobile.dll", EntryPoint = "GetHeaterPower", SetLastError = true)]
		private static extern int GetHeaterPower_WM(ref byte OnOff);
		[DllImport("SystemMobile.dll", EntryPoint = "SetHeaterPower", SetLastError = true)]
		private static extern int SetHeaterPower_WM(byte OnOff);

		#endregion

		#region	"Add for WM6.x - For CE6.0-Use Different DLL"
		[DllImport("SystemCE.dll", EntryPoint = "GetHeaterPower", SetLastError = true)]
		private static extern int GetHeaterPower_CE(ref byte OnOff);
		[DllImport("SystemCE.dll", EntryPoint = "SetHeaterPower", SetLastError = true)]
		private static extern int SetHeaterPower_CE(byte OnOff);
		#endregion


		[DllImport("coredll.dll", EntryPoint = "CreateProcess", SetLastError = true)]
		private static extern int CreateProcess(
			string pszImageName,
			string pszCmdLine,
			IntPtr psaProcess,
			IntPtr psaThread,
			int fInheritHandles,
			int fdwCreate,
			IntPtr pvEnvironment,
			IntPtr pszCurDir,
			IntPtr psiStartInfo,
			ref PROCESS_INFORMATION pi);

		[DllImport("coredll.dll", EntryPoint = "CloseHandle", SetLastError = true)]
		private static extern bool CloseHandle(IntPtr hObject);

		[DllImport("coredll.dll", EntryPoint = "WaitForSingleObject", SetLastError = true)]
		private static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

		/// <summary>
		/// Passed to WaitForSingleObject so the wait for the helper process has no timeout.
		/// </summary>
		private const uint INFINITE = 0xFFFFFFFF;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (Form1));
			this.Btn_Off = new System.Windows.Forms.Button();
			this.Btn_On = new System.Windows.Forms.Button();
			this.Lab_ON = new System.Windows.Forms.Label();
			this.Lab_OFF = new System.Windows.Forms.Label();
			this.Btn_GetStatus = new System.Windows.Forms.Button();
			this.Lab_Unknown = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.SuspendLayout();
			// 
			// Btn_Off
			// 
			this.Btn_Off.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
			this.Btn_Off.Location = new System.Drawing.Point(132, 170);
			this.Btn_Off.Name = "Btn_Off";
			this.Btn_Off.Size = new System.Drawing.Size(96, 39);
			this.Btn_Off.TabIndex = 18;
			this.Btn_Off.Text = "OFF";
			this.Btn_Off.Click += new System.EventHandler(this.Btn_Off_Click);
			// 
			// Btn_On
			// 
			this.Btn_On.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
			this.Btn_On.Location = new System.Drawing.Point(12, 170);
			this.Btn_On.Name = "Btn_On";
			this.Btn_On.Size = new System.Drawing.Size(96, 39);
			this.Btn_On.TabIndex = 17;
			this.Btn_On.Text = "ON";
			this.Btn_On.Click += new System.EventHandler(this.Btn_On_Click);
			// 
			// Lab_ON
			// 
			this.Lab_ON.BackColor = System.Drawing.Color.LimeGreen;
			this.Lab_ON.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
			this.Lab_ON.Location = new System.Drawing.Point(0, 72);
			this.Lab_ON.Name = "Lab_ON";
			this.Lab_ON.Size = new System.Drawing.Size(240, 23);
			this.Lab_ON.Text = "ON";
			this.Lab_ON.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Lab_OFF
			// 
			this.Lab_OFF.BackColor = System.Drawing.Color.Red;
			this.Lab_OFF.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
			this.Lab_OFF.Location = new System.Drawing.Point(0, 72);
			this.Lab_OFF.Name = "Lab_OFF";
			this.Lab_OFF.Size = new System.Drawing.Size(240, 23);
			this.Lab_OFF.Text = "OFF";
			this.Lab_OFF.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Btn_GetStatus
			// 
			this.Btn_GetStatus.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Btn_GetStatus.Location = new System.Drawing.Point(58, 110);
			this.Btn_GetStatus.Name = "Btn_GetStatus";
			this.Btn_GetStatus.Size = new System.Drawing.Size(125, 39);
			this.Btn_GetStatus.TabIndex = 16;
			this.Btn_GetStatus.Text = "Get Status";
			this.Btn_GetStatus.Click += new System.EventHandler(this.Btn_GetStatus_Click);
			// 
			// Lab_Unknown
			// 
			this.Lab_Unknown.BackColor = System.Drawing.Color.Gainsboro;
			this.Lab_Unknown.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
			this.Lab_Unknown.Location = new System.Drawing.Point(0, 72);
			this.Lab_Unknown.Name = "Lab_Unknown";
			this.Lab_Unknown.Size = new System.Drawing.Size(240, 23);
			this.Lab_Unknown.Text = "Unknown";
			this.Lab_Unknown.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(0, 41);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(240, 22);
			this.label1.Text = "Heater Status :";
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.Btn_Off);
			this.Controls.Add(this.Btn_On);
			this.Controls.Add(this.Lab_ON);
			this.Controls.Add(this.Lab_OFF);
			this.Controls.Add(this.Btn_GetStatus);
			this.Controls.Add(this.Lab_Unknown);
			this.Controls.Add(this.label1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.Text = "Heater Power";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Use for xml
		/// </summary>

		private FileInfo lang_f = new FileInfo(
			Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
			+ @"\HeaterPower.xml");
		#region "HeaterPower.exe"

		/// <summary>
		/// Filled by LoadSKU from three consecutive 16-byte ASCII slices of the SKU file, with
		/// trailing NUL characters trimmed.
		/// </summary>
		struct Order
		{
			public string szTManufactureID;
			public string szSKU_ID;
			public string m_SerialNumber;
		}

		#endregion

		private Order tOrderA = new Order();

		/// <summary>
		/// The XML texts are applied right after the designer texts, so any node found in the file
		/// overrides them before the form is shown. CheckOS must finish before Form1_Load makes its
		/// first heater call.
		/// </summary>
		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if ( lang_f.Exists )
			{
				XmlLang();
			}

			CheckOS();
		}

		/// <summary>
		/// Each early return leaves the form with whatever buttons are enabled at that moment. If
		/// the first mount fails, all three buttons stay enabled and the status stays Unknown.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			ReSizeUI();

			Lab_Unknown.Visible = true;
			Lab_ON.Visible = false;
			Lab_OFF.Visible = false;

			Btn_GetStatus.Enabled = true;

			if (!OpenSYSTEM(true))
			{
				return;
			}

			// The SKU file lives on the SYSTEM volume, so it is read between the mount and unmount
			// calls. If the read fails, the volume is unmounted before the method returns.
			if (!LoadSKU())
			{
				OpenSYSTEM(false);
				MessageBox.Show("This machine don't has Sku number");
				Btn_Off.Enabled = false;
				Btn_On.Enabled = false;
				Btn_GetStatus.Enabled = false;
				return;
			}

			if (!OpenSYSTEM(false))
			{
				return;
			}

			// The SKU must have at least eleven characters. Its eleventh character (index 10) is
			// compared case-insensitively, so "h" passes as well as "H".
			if (string.Compare(tOrderA.szSKU_ID.Substring(10, 1), "H", true) != 0)
			{
				Btn_Off.Enabled = false;
				Btn_On.Enabled = false;
				Btn_GetStatus.Enabled = false;
				MessageBox.Show("This machine don't has heater");
				return;
			}

			byte OnOff = 0;

			if (CheckAPI_GetHeaterPower(ref OnOff))
			{
				// Only 1 counts as on. Every other byte the native call returns is shown as off.
				if (OnOff == 1)
				{
					Lab_Unknown.Visible = false;
					Lab_ON.Visible = true;
					Lab_OFF.Visible = false;

					Btn_On.Enabled = false;
				}
				else
				{
					Lab_Unknown.Visible = false;
					Lab_ON.Visible = false;
					Lab_OFF.Visible = true;

					Btn_Off.Enabled = false;
				}
			}
		}

		private void Btn_GetStatus_Click(object sender, System.EventArgs e)
		{
			CheckHeaterPower();
		}

		/// <summary>
		/// After a successful set the state is read back, so the labels show what the device
		/// reports rather than what was requested. If the set fails, nothing on the form changes.
		/// </summary>
		private void Btn_On_Click(object sender, System.EventArgs e)
		{
			if (CheckAPI_SetHeaterPower(1))
			{
				CheckHeaterPower();
			}
		}

		private void Btn_Off_Click(object sender, System.EventArgs e)
		{
			if (CheckAPI_SetHeaterPower(0))
			{
				CheckHeaterPower();
			}
		}

		/// <summary>
		/// Depth-first search for a child element named objectName. The break ends only the loop at
		/// the level where the match was found, so the outer levels keep scanning, and a later
		/// match elsewhere overwrites objectText.
		/// </summary>
		public void XmlLang(System.Xml.XmlNode xmlnode, string objectName, ref string objectText)
		{
			XmlNodeList xmlnodelist = xmlnode.ChildNodes;

			foreach (System.Xml.XmlNode xmlnodeA in xmlnodelist)
			{
				if (xmlnodeA.Name == objectName)
				{
					objectText = xmlnodeA.InnerText;
					break;
				}
				else
				{
					if (xmlnodeA.HasChildNodes)
					{
						XmlLang(xmlnodeA, objectName, ref objectText);
					}
				}
			}
		}

		public void XmlLang()
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file are not fetched.
			doc.XmlResolver = null;
			doc.Load(lang_f.FullName);

			// Culture LCID 1033 (0x409) formats as "0409", so the queries look under an element
			// named Lan_0409. A node that is missing leaves the designer text in place.
			string hexValue = string.Format("{0:X4}",
				System.Globalization.CultureInfo.CurrentCulture.LCID);

			System.Xml.XmlNode xmlnode = doc.SelectSingleNode(@"//Form//Lan_"
				+ hexValue + @"//Form1//Text");

			if (xmlnode != null)
			{
				Text = xmlnode.InnerText;
			}

			xmlnode = doc.SelectSingleNode(@"//Form//Lan_"
				+ hexValue + @"//Form1//Label//label1");

			if (xmlnode != null)
			{
				label1.Text = xmlnode.InnerText;
			}

			xmlnode = doc.SelectSingleNode(@"//Form//Lan_"
				+ hexValue + @"//Form1//Label//Lab_Unknown");

			if (xmlnode != null)
			{
				Lab_Unknown.Text = xmlnode.InnerText;
			}

			xmlnode = doc.SelectSingleNode(@"//Form//Lan_"
				+ hexValue + @"//Form1//Label//Lab_ON");

			if (xmlnode != null)
			{
				Lab_ON.Text = xmlnode.InnerText;
			}

			xmlnode = doc.SelectSingleNode(@"//Form//Lan_"
				+ hexValue + @"//Form1//Label//Lab_OFF");

			if (xmlnode != null)
			{
				Lab_OFF.Text = xmlnode.InnerText;
			}

			xmlnode = doc.SelectSingleNode(@"//Form//Lan_"
				+ hexValue + @"//Form1//Label//Btn_GetStatus");

			if (xmlnode != null)
			{
				Btn_GetStatus.Text = xmlnode.InnerText;
			}

			xmlnode = doc.SelectSingleNode(@"//Form//Lan_"
				+ hexValue + @"//Form1//Label//Btn_On");

			if (xmlnode != null)
			{
				Btn_On.Text = xmlnode.InnerText;
			}

			xmlnode = doc.SelectSingleNode(@"//Form//Lan_"
				+ hexValue + @"//Form1//Label//Btn_Off");

			if (xmlnode != null)
			{
				Btn_Off.Text = xmlnode.InnerText;
			}
		}

		/// <summary>
		/// Expects at least 48 bytes: the manufacture ID at 0–15, the SKU at 16–31 and the serial
		/// number at 32–47. Returns false only when the file is absent. The SYSTEM volume must
		/// already be mounted.
		/// </summary>
		private bool LoadSKU()
		{
			const string skufilepath = @"\SYSTEM\SKUA";

			if (File.Exists(skufilepath))
			{
				FileStream fs = File.Open(skufilepath, FileMode.Open, FileAccess.ReadWrite);
				BinaryReader br = new BinaryReader(fs);
				int Length = Convert.ToInt32(fs.Length);
				byte[] ByteData = br.ReadBytes(Length);

				tOrderA.szTManufactureID = System.Text.Encoding.ASCII.GetString(ByteData, 0, 16).Trim('\0');
				tOrderA.szSKU_ID = System.Text.Encoding.ASCII.GetString(ByteData, 16, 16).Trim('\0');
				tOrderA.m_SerialNumber = System.Text.Encoding.ASCII.GetString(ByteData, 32, 16).Trim('\0');

				br.Close();
				fs.Close();

				return true;
			}

			return false;
		}

		/// <summary>
		/// If the read returns false, the current labels and buttons are left as they are. Only the
		/// exception path resets the form to Unknown with both ON and OFF disabled.
		/// </summary>
		private void CheckHeaterPower()
		{
			byte OnOff = 0;

			try
			{
				if (CheckAPI_GetHeaterPower(ref OnOff))
				{
					if (OnOff == 1)
					{
						Lab_Unknown.Visible = false;
						Lab_ON.Visible = true;
						Lab_OFF.Visible = false;

						Btn_On.Enabled = false;
						Btn_Off.Enabled = true;
					}
					else
					{
						Lab_Unknown.Visible = false;
						Lab_ON.Visible = false;
						Lab_OFF.Visible = true;

						Btn_Off.Enabled = false;
						Btn_On.Enabled = true;
					}
				}
			}
			catch (Exception)
			{
				Lab_Unknown.Visible = true;
				Lab_ON.Visible = false;
				Lab_OFF.Visible = false;

				Btn_On.Enabled = false;
				Btn_Off.Enabled = false;
			}
		}

		/// <summary>
		/// The native routine signals success by returning 1. Any other value, or an exception,
		/// shows a message and returns false, leaving OnOff unreliable.
		/// </summary>
		private bool CheckAPI_GetHeaterPower(ref byte OnOff)
		{
			try
			{
				if (_PlatformID != PlatformIDEnum.WM)
				{
					if (GetHeaterPower_CE(ref OnOff) != 1)
					{
						MessageBox.Show("Failed to set Heater power");
						return false;
					}
				}
				else
				{
					if (GetHeaterPower_WM(ref OnOff) != 1)
					{
						MessageBox.Show("Failed to set Heater power");
						return false;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("GetHeaterPower : " + ex.Message);
				return false;
			}

			return true;
		}

		private bool CheckAPI_SetHeaterPower(byte OnOff)
		{
			try
			{
				if (_PlatformID != PlatformIDEnum.WM)
				{
					if (SetHeaterPower_CE(OnOff) != 1)
					{
						MessageBox.Show("Failed to set Heater power");
						return false;
					}
				}
				else
				{
					if (SetHeaterPower_WM(OnOff) != 1)
					{
						MessageBox.Show("Failed to set Heater power");
						return false;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("SetHeaterPower : " + ex.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Runs Unlock.exe with "MOUNT SYSTEM" or "UNMOUNT SYSTEM". The result reflects only
		/// whether the process started, not the helper's exit status.
		/// </summary>
		private bool OpenSYSTEM(bool Mount)
		{
			bool result = false;
			PROCESS_INFORMATION pi = new PROCESS_INFORMATION();

			try
			{
				if (Mount)
				{
					result = CheckAPI_CreateProcess("Unlock.exe", "MOUNT SYSTEM", ref pi);
				}
				else
				{
					result = CheckAPI_CreateProcess("Unlock.exe", "UNMOUNT SYSTEM", ref pi);
				}

				// A launch that fails is reported as one that throws.
				if (!result)
				{
					// A Win32Exception built without a code takes the thread's last Win32 error.
					throw new System.ComponentModel.Win32Exception();
				}

				// The helper runs as a process of its own and is waited for, so the volume is
				// mounted, or unmounted, when this returns.
				WaitForSingleObject(pi.hProcess, INFINITE);
			}
			catch (Exception)
			{
				if (Mount)
				{
					MessageBox.Show("Failed to get Mount System");
				}
				else
				{
					MessageBox.Show("Failed to get UnMonut System");
				}
			}

			// The handles are closed only when a process was created; otherwise they are zero.
			if (pi.hProcess != IntPtr.Zero)
			{
				Dll_CloseHandle(pi.hProcess);
				Dll_CloseHandle(pi.hThread);
			}

			return result;
		}
		/// <summary>
		/// The declaration sets SetLastError, so GetLastWin32Error can show the error code from the
		/// failed CloseHandle.
		/// </summary>
		private bool Dll_CloseHandle(IntPtr hObject)
		{
			try
			{
				if (!CloseHandle(hObject))
				{
					int lastError = Marshal.GetLastWin32Error();

					MessageBox.Show("Failed to Close Handle( " + lastError + " )");

					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The field order follows the native PROCESS_INFORMATION layout that CreateProcess fills
		/// through the ref argument.
		/// </summary>
		private struct PROCESS_INFORMATION
		{
			public IntPtr hProcess;
			public IntPtr hThread;
			public int dwProcessId;
			public int dwThreadId;
		}

		/// <summary>
		/// Starts the image with no security attributes, no handle inheritance, zero creation
		/// flags, and the default environment and start-up information.
		/// </summary>
		private bool CheckAPI_CreateProcess(string pszImageName, string pszCmdLine, ref PROCESS_INFORMATION pi)
		{
			try
			{
				// CreateProcess returns zero when the launch fails.
				if (CreateProcess(pszImageName, pszCmdLine, IntPtr.Zero,
					IntPtr.Zero, 0, 0, IntPtr.Zero,
					IntPtr.Zero, IntPtr.Zero, ref pi) == 0)
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// HKLM is opened and "Windows CE Tools" is opened or created. If the "Platform" value is
		/// missing, platform is null and neither GUID matches.
		/// </summary>
		private void CheckOS()
		{
			string DeviceName = Microsoft.WindowsCE.Forms.SystemSettings.Platform.ToString();

			RegistryKey HKLM = null;

			HKLM = Registry.LocalMachine;
			RegistryKey key = HKLM.CreateSubKey("Windows CE Tools");
			string platform = (string)key.GetValue("Platform");

			// Only a platform name that sorts after "WinCE" goes on to the registry check. A name
			// equal to it, or sorting before it, is treated as WM. An unmatched GUID leaves
			// _PlatformID at UnKnow.
			if (DeviceName.CompareTo("WinCE") > 0)
			{
				if (platform == "{733fbced-d7f5-46db-99d5-b96a8a7efdb8}")
				{
					this._PlatformID = PlatformIDEnum.CE;
				}
				else if (platform == "{8007c3cf-78a8-44bf-99d0-d26980477a1a}")
				{
					this._PlatformID = PlatformIDEnum.TAURUS_TARGET;
				}
			}
			else
			{
				this._PlatformID = PlatformIDEnum.WM;
			}

			key.Close();
			HKLM.Close();
		}

		/// <summary>
		/// The designer layout is 240 wide. On 480 or 640 working-area widths the form fills the
		/// working area and every control is doubled. Bounds widths of 240 or 320 only resize the
		/// form, and any other width changes nothing.
		/// </summary>
		private void ReSizeUI()
		{
			Rectangle myResolution = Screen.PrimaryScreen.WorkingArea;

			if (myResolution.Width == 480)
			{
				//change size
				this.Size = new Size(Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height);
				//recursive
				resize(this);

			}
			else if (myResolution.Width == 640)
			{
				//change size
				this.Size = new Size(Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height);
				//recursive
				resize(this);
			}
			else if (Screen.PrimaryScreen.Bounds.Width == 240)
			{
				//change size
				this.Size = new Size(Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height);
			}
			else if (Screen.PrimaryScreen.Bounds.Width == 320)
			{
				//change size
				this.Size = new Size(Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height);

			}
		}

		/// <summary>
		/// Doubles each control's size and position, then recurses into its children. For example,
		/// Btn_On moves from (12,170), 96×39, to (24,340), 192×78. Labels and buttons also get an
		/// 18-point Tahoma font.
		/// </summary>
		private void resize(Control parent)
		{
			foreach (Control item in parent.Controls)
			{
				item.Size = new Size((item.Size.Width * 2), (item.Size.Height * 2));
				item.Left = item.Left * 2;
				item.Top = item.Top * 2;
				if (item is Label || item is Button)
				{
					item.Font = new Font("Tahoma", 12 + 6, FontStyle.Regular);
				}
				if (parent.Controls != null)
					resize(item);
			}
		}
	}
}
