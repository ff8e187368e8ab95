// Stand-in for the absent host program: the start of the frame.
using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Starts the frame.
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// Loads the plug-in and shows the main window; the first argument may name a project file.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			FrameHost host = FrameHost.Start();
			Application.Run(new MainForm(host, args.Length > 0 ? args[0] : null));
		}
	}
}
