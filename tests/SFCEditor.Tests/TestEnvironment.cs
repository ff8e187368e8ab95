using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Frame;
using PELTELOR.ElreVia.ToolBox;
using Xunit;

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

		/// <summary>
		/// The chart editor inside the control, or null.
		/// </summary>
		public static SFCEditor FindEditor(Control control)
		{
			return control as SFCEditor ?? control.Controls.Cast<Control>().Select(FindEditor).FirstOrDefault(e => e != null);
		}

		/// <summary>
		/// The first tree node of that text, or null.
		/// </summary>
		public static TreeNode FindNode(TreeNodeCollection nodes, string stName)
		{
			foreach (TreeNode node in nodes)
			{
				TreeNode found = node.Text == stName ? node : FindNode(node.Nodes, stName);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Raises an event of the control as a user's input does, through its protected On... method.
		/// </summary>
		public static void Raise(Control control, string stMethod, EventArgs e)
		{
			typeof(Control).GetMethod(stMethod, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { e.GetType() }, null).Invoke(control, new object[] { e });
		}

		/// <summary>
		/// Drags the item over the place of the cell and drops it there, as the control gets them.
		/// </summary>
		public static void Drop(GfxEdControl gfx, IToolBoxItem item, GfxCell cell, Pos pos)
		{
			Rectangle rect;
			((ISFCDropCell)cell).Contains(pos, Point.Empty, out rect);
			Point ptCanvas = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
			Assert.Equal(pos, ((ISFCDropCell)cell).GetDropPosition(item, ptCanvas));
			Point ptScreen = gfx.PointToScreen(gfx.RectangleToControl(new Rectangle(ptCanvas, new Size(1, 1))).Location);
			DragEventArgs e = new DragEventArgs(new DataObject(item), 0, ptScreen.X, ptScreen.Y, DragDropEffects.Copy, DragDropEffects.None);
			Raise(gfx, "OnDragOver", e);
			Assert.Equal(DragDropEffects.Copy, e.Effect);
			Raise(gfx, "OnDragDrop", e);
			Application.DoEvents();
		}
	}
}
