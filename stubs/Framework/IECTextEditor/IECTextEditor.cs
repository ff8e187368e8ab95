// Stand-in for the absent host framework: the single-line text editor contracts.
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.InputAssistant;

namespace PELTELOR.ElreVia.IECTextEditor
{
	/// <summary>
	/// Gives the IntelliSense items for an access path ("" or "." for the top level, else the
	/// expression before the typed '.'); texts null means the path is not available.
	/// </summary>
	public delegate void IntelliSenseItemsCallback(string stAccessPath, out Icon[] icons, out string[] texts, out string[] descriptions, out bool bIncludeKeywordsIfAppropriate);

	/// <summary>
	/// Told of a special character typed (10 for Enter, 27 for Escape, else the character);
	/// returns true where it handled it, and the editor then drops it.
	/// </summary>
	public delegate bool UserInputCallback(char c);

	/// <summary>
	/// A one-line editor for IEC texts with IntelliSense (Ctrl+Space, and while typing names and
	/// after '.') and the input assistant (F2).
	/// </summary>
	public interface ISingleLineIECTextEditor
	{
		/// <summary>
		/// The categories the input assistant (F2) offers; null for none.
		/// </summary>
		IInputAssistantCategory[] InputAssistantCategories { get; set; }

		/// <summary>
		/// The background colour.
		/// </summary>
		Color BackColor { get; set; }

		/// <summary>
		/// The foreground colour.
		/// </summary>
		Color ForeColor { get; set; }

		/// <summary>
		/// The bounds in the parent control.
		/// </summary>
		Rectangle Bounds { get; set; }

		/// <summary>
		/// The font.
		/// </summary>
		Font Font { get; set; }

		/// <summary>
		/// The text; setting it opens no IntelliSense list.
		/// </summary>
		string Text { get; set; }

		/// <summary>
		/// The start of the selection (the caret).
		/// </summary>
		int SelectionStart { get; }

		/// <summary>
		/// The length of the selection.
		/// </summary>
		int SelectionLength { get; }

		/// <summary>
		/// The control to put into a parent and focus.
		/// </summary>
		Control Control { get; }

		/// <summary>
		/// Sets what gives the IntelliSense items.
		/// </summary>
		void SetIntelliSenseItemsCallback(IntelliSenseItemsCallback callback);

		/// <summary>
		/// Sets what is told of typed characters (Enter as 10, Escape as 27).
		/// </summary>
		void SetUserInputCallback(UserInputCallback callback);

		/// <summary>
		/// Selects the whole text.
		/// </summary>
		void SelectAll();

		/// <summary>
		/// Selects a part of the text.
		/// </summary>
		void Select(int nStart, int nLength);
	}

	/// <summary>
	/// A single-line editor that can be read-only.
	/// </summary>
	public interface ISingleLineIECTextEditor2 : ISingleLineIECTextEditor
	{
		/// <summary>
		/// True where the text cannot be changed.
		/// </summary>
		bool ReadOnly { get; set; }
	}

	/// <summary>
	/// A single-line editor that can follow the IntelliSense options.
	/// </summary>
	public interface ISingleLineIECTextEditor8 : ISingleLineIECTextEditor2
	{
		/// <summary>
		/// True: the list also opens by itself while a name is typed; false: only after '.' and
		/// on Ctrl+Space.
		/// </summary>
		bool ConsiderIntelliSenseOptions { get; set; }
	}
}
