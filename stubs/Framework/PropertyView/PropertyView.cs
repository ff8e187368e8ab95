// Stand-in for the absent host framework: the property view contracts.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.PropertyView
{
	/// <summary>
	/// The property view: shows the property nodes of its content in a category tree with a name
	/// and a value column, and lets the user edit the values.
	/// </summary>
	public interface IPropertyView
	{
		/// <summary>
		/// The content shown (an editor's selection), or null. Setting it tells the old content
		/// and the new one through <see cref="IPropertyViewContent.PropertyView"/>.
		/// </summary>
		IPropertyViewContent Content { get; set; }

		/// <summary>
		/// Reads the nodes of the content anew (after its selection or its values changed).
		/// </summary>
		void UpdateModel();
	}

	/// <summary>
	/// What a property view shows: implemented by an editor for its selection.
	/// </summary>
	public interface IPropertyViewContent
	{
		/// <summary>
		/// The view that shows this content, or null; set by the view.
		/// </summary>
		IPropertyView PropertyView { get; set; }

		/// <summary>
		/// The top-level nodes (categories holding the properties); empty where nothing is selected.
		/// </summary>
		IPropertyViewNodeItem[] GetPropertyNodes();

		/// <summary>
		/// Applies a value the user entered for a property node: the text of a text editor, the
		/// standard object of an <see cref="IPropertyViewObjectWrapper"/>.
		/// </summary>
		void SetPropertyValue(IPropertyViewNodeItem node, object value);
	}

	/// <summary>
	/// One node of the property view: a category holding nodes, or a property with its value.
	/// </summary>
	public interface IPropertyViewNodeItem
	{
		/// <summary>
		/// The property's id (handed to the editor and renderer factories); Guid.Empty for a category.
		/// </summary>
		Guid Id { get; }

		/// <summary>
		/// The text of the name column.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The value shown (and handed to the editor); null for a category.
		/// </summary>
		object Value { get; }

		/// <summary>
		/// True for a category.
		/// </summary>
		bool IsCategory { get; }

		/// <summary>
		/// Makes the value's editor, or null for the plain text box.
		/// </summary>
		IPropertyViewEditorFactory EditorFactory { get; set; }

		/// <summary>
		/// Makes the value's renderer, or null for plain text.
		/// </summary>
		IPropertyViewRendererFactory RendererFactory { get; set; }

		/// <summary>
		/// The choices of the value (shown as a drop-down list), or null.
		/// </summary>
		IPropertyViewObjectWrapper ObjectWrapper { get; set; }

		/// <summary>
		/// What the content keeps with the node (for example the id of the item behind it).
		/// </summary>
		object Tag { get; set; }

		/// <summary>
		/// The nodes below, in their order.
		/// </summary>
		IPropertyViewNodeItem[] Children { get; }

		/// <summary>
		/// Appends a node below this one.
		/// </summary>
		void AddChild(IPropertyViewNodeItem child);
	}

	/// <summary>
	/// Makes the nodes of the property view.
	/// </summary>
	public interface IPropertyViewNodeItemFactory
	{
		/// <summary>
		/// A category node with the title.
		/// </summary>
		IPropertyViewNodeItem CreateCategoryNode(string stTitle);

		/// <summary>
		/// A property node with its id, name and value.
		/// </summary>
		IPropertyViewNodeItem CreatePropertyNode(Guid id, string stName, object value);
	}

	/// <summary>
	/// What an editor or renderer knows of the cell it works on.
	/// </summary>
	public interface IPropertyViewNodeDescription
	{
		/// <summary>
		/// The value of the node.
		/// </summary>
		object Value { get; }

		/// <summary>
		/// The cell's bounds in the view's client coordinates.
		/// </summary>
		Rectangle Bounds { get; }

		/// <summary>
		/// The view's font.
		/// </summary>
		Font Font { get; }

		/// <summary>
		/// The cell's background colour.
		/// </summary>
		Color BackColor { get; }

		/// <summary>
		/// The cell's text colour.
		/// </summary>
		Color ForeColor { get; }
	}

	/// <summary>
	/// Edits a value; the view works with the editors that are <see cref="IPropertyViewEditor2"/>.
	/// </summary>
	public interface IPropertyViewEditor
	{
	}

	/// <summary>
	/// Edits a value in a control the view places over the cell.
	/// </summary>
	public interface IPropertyViewEditor2 : IPropertyViewEditor
	{
		/// <summary>
		/// Starts editing the cell (nColumnIndex -1: the name column); cImmediate is the typed
		/// character that started it, or 0. Setting bEditComplete makes the view accept at once.
		/// </summary>
		Control BeginEdit(IPropertyViewNodeDescription nodeDescription, int nColumnIndex, char cImmediate, ref bool bEditComplete);

		/// <summary>
		/// The new value from the edit control (null: no change).
		/// </summary>
		object AcceptEdit(IPropertyViewNodeDescription nodeDescription, Control control);

		/// <summary>
		/// True where a single click starts editing.
		/// </summary>
		bool OneClickEdit(IPropertyViewNodeDescription nodeDescription, int nColumnIndex);
	}

	/// <summary>
	/// An editor that brings its own buttons inside the control it returns from BeginEdit.
	/// </summary>
	public interface IPropertyViewEditor3 : IPropertyViewEditor2
	{
	}

	/// <summary>
	/// Makes the editor of a property.
	/// </summary>
	public interface IPropertyViewEditorFactory
	{
		/// <summary>
		/// The editor for the property with the id.
		/// </summary>
		IPropertyViewEditor CreatePropertyViewEditor(Guid guid);
	}

	/// <summary>
	/// Draws the value of a property.
	/// </summary>
	public interface IPropertyViewRenderer
	{
		/// <summary>
		/// Draws the cell.
		/// </summary>
		void DrawCell(IPropertyViewNodeDescription nodeDescription, int nColumnIndex, Graphics g);

		/// <summary>
		/// The area an edit control is placed in.
		/// </summary>
		Rectangle GetEditableArea(IPropertyViewNodeDescription nodeDescription, int nColumnIndex, Graphics g);
	}

	/// <summary>
	/// Makes the renderer of a property.
	/// </summary>
	public interface IPropertyViewRendererFactory
	{
		/// <summary>
		/// The renderer for the property with the id.
		/// </summary>
		IPropertyViewRenderer CreatePropertyViewRenderer(Guid guid);
	}

	/// <summary>
	/// Converts a value to the list the view offers (a drop-down list) and the chosen entry back.
	/// </summary>
	public interface IPropertyViewObjectWrapper
	{
		/// <summary>
		/// The value for the chosen entry (the list holds the chosen entry first).
		/// </summary>
		object ConvertToStandardObject(ArrayList arrayObject);

		/// <summary>
		/// The entries offered for the value.
		/// </summary>
		ArrayList ConvertToArrayObject(object standardObject);
	}
}
