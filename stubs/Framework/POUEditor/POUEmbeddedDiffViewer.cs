// Stand-in for the absent host framework: the diff viewer of POUs (declarations above the implementation).
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.POUObject;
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
		private SplitContainer _splitDeclarations;
		private TextBox _textLeft;
		private TextBox _textRight;

		/// <summary>
		/// Two read-only declaration texts side by side.
		/// </summary>
		protected override Control[] CreateParts()
		{
			_splitDeclarations = new SplitContainer();
			_splitDeclarations.Dock = DockStyle.Top;
			_splitDeclarations.Height = 8 * Font.Height;
			_textLeft = CreateText("_textLeftDeclaration");
			_textRight = CreateText("_textRightDeclaration");
			_splitDeclarations.Panel1.Controls.Add(_textLeft);
			_splitDeclarations.Panel2.Controls.Add(_textRight);
			Resize += delegate { _splitDeclarations.SplitterDistance = Math.Max(1, _splitDeclarations.Width / 2); };
			return new Control[] { _splitDeclarations };
		}

		/// <summary>
		/// Shows the declaration texts of both POUs.
		/// </summary>
		protected override void UpdateParts(IMetaObject leftObject, IMetaObject rightObject)
		{
			_textLeft.Text = GetDeclaration(leftObject);
			_textRight.Text = GetDeclaration(rightObject);
		}

		private static TextBox CreateText(string stName)
		{
			TextBox text = new TextBox();
			text.Name = stName;
			text.Multiline = true;
			text.ReadOnly = true;
			text.ScrollBars = ScrollBars.Both;
			text.WordWrap = false;
			text.Font = new Font(FontFamily.GenericMonospace, 9F);
			text.Dock = DockStyle.Fill;
			return text;
		}

		private static string GetDeclaration(IMetaObject metaObject)
		{
			IPOUObject pou = metaObject != null ? metaObject.Object as IPOUObject : null;
			if (pou == null || pou.Declaration == null)
				return string.Empty;
			return (pou.Declaration.Text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
		}
	}
}
