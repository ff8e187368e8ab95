// Stand-in for the absent host framework: the option storage contracts.
using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Core.Options
{
	/// <summary>
	/// The roots of the option tree.
	/// </summary>
	public enum OptionRoot
	{
		/// <summary>
		/// Options of the whole program.
		/// </summary>
		Engine,
		/// <summary>
		/// Options kept with the project.
		/// </summary>
		Project,
		/// <summary>
		/// Options of the user that depend on the project.
		/// </summary>
		UserProjectDepend
	}

	/// <summary>
	/// The option tree.
	/// </summary>
	public interface IOptionStorage
	{
		/// <summary>
		/// The key at the top of a root.
		/// </summary>
		IOptionKey GetRootKey(OptionRoot root);
	}

	/// <summary>
	/// A key of the option tree: named sub-keys and typed values.
	/// </summary>
	public interface IOptionKey
	{
		/// <summary>
		/// The sub-key of the name, made where it is not there yet.
		/// </summary>
		IOptionKey CreateSubKey(string stName);

		/// <summary>
		/// The sub-key of the name, or null where there is none.
		/// </summary>
		IOptionKey OpenSubKey(string stName);

		/// <summary>
		/// Removes a sub-key with all it holds.
		/// </summary>
		void DeleteSubKey(string stName);

		/// <summary>
		/// The names of the sub-keys.
		/// </summary>
		string[] SubKeyNames { get; }

		/// <summary>
		/// True where a value of exactly that type is stored under the name.
		/// </summary>
		bool HasValue(string stName, Type type);

		/// <summary>
		/// The value stored under the name, or null; setting stores it.
		/// </summary>
		object this[string stName] { get; set; }
	}

	/// <summary>
	/// A page of the options dialog.
	/// </summary>
	public interface IOptionEditor
	{
		/// <summary>
		/// The page's name.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// A new control of the page.
		/// </summary>
		Control CreateControl();

		/// <summary>
		/// Stores what the page's control holds; false with a message and the control to focus
		/// where it cannot.
		/// </summary>
		bool Save(Control control, ref string stMessage, ref Control failedControl);
	}
}
