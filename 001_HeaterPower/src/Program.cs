using System;
using System.Windows.Forms;

namespace HeaterPower
{
	/// <summary>
	/// Summary description for Program.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[MTAThread]
		static void Main()
		{
			// Main runs the single form on the MTA thread that the attribute declares.
			Application.Run(new Form1());
		}
	}
}
