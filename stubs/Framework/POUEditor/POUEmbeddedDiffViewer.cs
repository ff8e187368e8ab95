// Stand-in for the absent host framework: the diff viewer of POUs (declarations above the implementation).
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ProjectCompare;

namespace PELTELOR.ElreVia.POUEditor
{
	/// <summary>
	/// The diff viewer of two POUs; the viewer of their implementations is embedded in it.
	/// </summary>
	public interface IPOUEmbeddedDiffViewer : IEmbeddedDiffViewer2
	{
		/// <summary>
		/// Takes the POUs to compare and the viewer of their implementations.
		/// </summary>
		void Initialize(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel, IEmbeddedDiffViewer embeddedImplementationViewer);
	}

	/// <summary>
	/// Shows the declaration texts of both POUs side by side above the viewer of their implementations.
	/// </summary>
	[TypeGuid("{D0B8E6A4-3C71-4F2B-9A15-6E4C2D8B7F30}")]
	public class POUEmbeddedDiffViewer : EmbeddedDiffViewerShell, IPOUEmbeddedDiffViewer
	{
		private TextBox _textLeft;
		private TextBox _textRight;

		/// <summary>
		/// Two read-only declaration texts side by side.
		/// </summary>
		protected override Control[] CreateParts()
		{
			SplitContainer split = new SplitContainer();
			split.Dock = DockStyle.Top;
			split.Height = 8 * Font.Height;
			_textLeft = POUEditorShell.CreateDeclarationTextBox();
			_textLeft.ReadOnly = true;
			_textRight = POUEditorShell.CreateDeclarationTextBox();
			_textRight.ReadOnly = true;
			split.Panel1.Controls.Add(_textLeft);
			split.Panel2.Controls.Add(_textRight);
			Resize += delegate { split.SplitterDistance = Math.Max(1, split.Width / 2); };
			return new Control[] { split };
		}

		/// <summary>
		/// Shows the declaration texts of both POUs.
		/// </summary>
		protected override void UpdateParts(IMetaObject leftObject, IMetaObject rightObject)
		{
			_textLeft.Text = POUEditorShell.GetDeclarationText(leftObject);
			_textRight.Text = POUEditorShell.GetDeclarationText(rightObject);
		}
	}
}
