using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Frame;

namespace PELTELOR.ElreVia.SFCEditor.Tests
{
	/// <summary>
	/// Starts the frame's host once per test run, with the options kept in a file of the run's own.
	/// </summary>
	internal static class TestEnvironment
	{
		private static readonly object s_lock = new object();

		/// <summary>
		/// The host, started on first use.
		/// </summary>
		public static FrameHost Start()
		{
			lock (s_lock)
			{
				string stOptions = Path.Combine(Path.GetTempPath(), "sfceditor-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id + ".xml");
				if (OptionStorage.OptionStorage.FilePath != stOptions)
				{
					File.Delete(stOptions);
					OptionStorage.OptionStorage.FilePath = stOptions;
				}
				return FrameHost.Start();
			}
		}

		/// <summary>
		/// The control of that name and type inside the parent.
		/// </summary>
		public static T Find<T>(Control parent, string stName) where T : Control
		{
			return (T)parent.Controls.Find(stName, true).Single();
		}
	}
}
