using System;
using System.Windows.Forms;
namespace PIP
{
	/// <summary>
	/// Starts the main window.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new Form1());
		}
	}
}
