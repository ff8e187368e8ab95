// Stand-in for the absent host framework: the base of the outer diff viewers of objects with an embedded implementation.
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.ProjectCompare
{
	/// <summary>
	/// Shows the labels of both sides above the viewer of the embedded implementation (and above
	/// whatever a derived viewer adds between them), and hands every diff request to that viewer.
	/// </summary>
	public abstract class EmbeddedDiffViewerShell : UserControl, IEmbeddedDiffViewer2
	{
		private IEmbeddedDiffViewer _embeddedViewer;
		private TableLayoutPanel _header = new TableLayoutPanel();
		private Label _labelLeft = new Label();
		private Label _labelRight = new Label();
		private int _nLeftProjectHandle;
		private Guid _leftObjectGuid;
		private int _nRightProjectHandle;
		private Guid _rightObjectGuid;

		/// <summary>
		/// Creates the viewer with an empty header.
		/// </summary>
		protected EmbeddedDiffViewerShell()
		{
			_header.ColumnCount = 2;
			_header.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			_header.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			_header.Dock = DockStyle.Top;
			_header.Height = Font.Height + 8;
			foreach (Label label in new Label[] { _labelLeft, _labelRight })
			{
				label.Dock = DockStyle.Fill;
				label.TextAlign = ContentAlignment.MiddleLeft;
				label.Font = new Font(Font, FontStyle.Bold);
				_header.Controls.Add(label);
			}
			Dock = DockStyle.Fill;
		}

		/// <summary>
		/// Takes the objects to compare and the viewer of their implementations, and places that
		/// viewer's control below the header and the derived viewer's parts.
		/// </summary>
		public void Initialize(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel, IEmbeddedDiffViewer embeddedImplementationViewer)
		{
			if (embeddedImplementationViewer == null)
				throw new ArgumentNullException("embeddedImplementationViewer");
			_nLeftProjectHandle = nLeftProjectHandle;
			_leftObjectGuid = leftObjectGuid;
			_nRightProjectHandle = nRightProjectHandle;
			_rightObjectGuid = rightObjectGuid;
			_embeddedViewer = embeddedImplementationViewer;
			_labelLeft.Text = stLeftLabel;
			_labelRight.Text = stRightLabel;
			Control embedded = embeddedImplementationViewer.EmbeddedControl;
			embedded.Dock = DockStyle.Fill;
			Controls.Clear();
			Controls.Add(embedded);
			foreach (Control part in CreateParts())
				Controls.Add(part);
			Controls.Add(_header);
		}

		/// <summary>
		/// The controls a derived viewer shows between the header and the implementation, docked at the top.
		/// </summary>
		protected virtual Control[] CreateParts()
		{
			return new Control[0];
		}

		/// <summary>
		/// Fills the derived viewer's parts from the objects as they are now.
		/// </summary>
		protected virtual void UpdateParts(IMetaObject leftObject, IMetaObject rightObject)
		{
		}

		/// <summary>
		/// Computes and shows the diff of the implementations, and fills the viewer's own parts.
		/// </summary>
		public void UpdateContents(bool bOpposeChanges)
		{
			IObjectManager objectManager = CM.Singleton.GetSharedInstance<IObjectManager>(null);
			UpdateParts(objectManager.GetObjectToRead(_nLeftProjectHandle, _leftObjectGuid), objectManager.GetObjectToRead(_nRightProjectHandle, _rightObjectGuid));
			_embeddedViewer.UpdateContents(bOpposeChanges);
		}

		/// <summary>
		/// Ends the implementation's viewer, which writes the accepted differences where bCommit is set.
		/// </summary>
		public void Finish(bool bCommit)
		{
			_embeddedViewer.Finish(bCommit);
		}

		/// <summary>
		/// This viewer.
		/// </summary>
		public Control EmbeddedControl
		{
			get { return this; }
		}

		/// <summary>
		/// The panes of the implementation's viewer.
		/// </summary>
		public Control[] Panes
		{
			get { return _embeddedViewer.Panes; }
		}

		/// <summary>
		/// True where the implementation's viewer has a next difference.
		/// </summary>
		public bool CanNextDiff
		{
			get { return _embeddedViewer.CanNextDiff; }
		}

		/// <summary>
		/// Selects the next difference of the implementation.
		/// </summary>
		public void NextDiff()
		{
			_embeddedViewer.NextDiff();
		}

		/// <summary>
		/// True where the implementation's viewer has a previous difference.
		/// </summary>
		public bool CanPreviousDiff
		{
			get { return _embeddedViewer.CanPreviousDiff; }
		}

		/// <summary>
		/// Selects the previous difference of the implementation.
		/// </summary>
		public void PreviousDiff()
		{
			_embeddedViewer.PreviousDiff();
		}

		/// <summary>
		/// True where the selected difference of the implementation can be accepted.
		/// </summary>
		public bool CanAcceptSingle
		{
			get { return _embeddedViewer.CanAcceptSingle; }
		}

		/// <summary>
		/// Accepts the selected difference of the implementation, or takes the acceptance back.
		/// </summary>
		public void AcceptSingle()
		{
			_embeddedViewer.AcceptSingle();
		}

		/// <summary>
		/// The label of the left object.
		/// </summary>
		public string LeftLabel
		{
			get { return _labelLeft.Text; }
		}

		/// <summary>
		/// The label of the right object.
		/// </summary>
		public string RightLabel
		{
			get { return _labelRight.Text; }
		}

		/// <summary>
		/// The additions in the implementation.
		/// </summary>
		public int AdditionsCount
		{
			get { return _embeddedViewer.AdditionsCount; }
		}

		/// <summary>
		/// The deletions in the implementation.
		/// </summary>
		public int DeletionsCount
		{
			get { return _embeddedViewer.DeletionsCount; }
		}

		/// <summary>
		/// The changes in the implementation.
		/// </summary>
		public int ChangesCount
		{
			get { return _embeddedViewer.ChangesCount; }
		}

		/// <summary>
		/// True where a difference of the implementation is accepted.
		/// </summary>
		public bool IsDirty()
		{
			return _embeddedViewer.IsDirty();
		}

		/// <summary>
		/// Gives every difference of the implementation the accept state, where its viewer can.
		/// </summary>
		public void SetAllAcceptStates(AcceptState state)
		{
			IEmbeddedDiffViewer2 viewer = _embeddedViewer as IEmbeddedDiffViewer2;
			if (viewer != null)
				viewer.SetAllAcceptStates(state);
		}
	}
}
