// Stand-in for the absent host framework: the online manager contracts.
using System;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Core.Online
{
	/// <summary>
	/// Connects the editors to the running application: hands out watches of its variables.
	/// </summary>
	public interface IOnlineManager
	{
		/// <summary>
		/// A watch of the variable; it gives the variable's value while the application is online
		/// and raises <see cref="IOnlineVarRef2.Changed"/> when the value changes.
		/// </summary>
		IOnlineVarRef CreateWatch(IVarRef varRef);

		/// <summary>
		/// Writes a value (a boxed bool for BOOL, a TimeSpan for TIME) into the variable of the
		/// running application; its watches then raise Changed.
		/// </summary>
		void SetValue(IVarRef varRef, object value);
	}

	/// <summary>
	/// A watch of a variable of the running application.
	/// </summary>
	public interface IOnlineVarRef
	{
		/// <summary>
		/// Whether <see cref="Value"/> can be read.
		/// </summary>
		VarRefState State { get; }

		/// <summary>
		/// The watched variable as an expression (its text and type).
		/// </summary>
		IExpression Expression { get; }

		/// <summary>
		/// The current value (a boxed bool for BOOL, a TimeSpan for TIME), or null where
		/// <see cref="State"/> is not OK.
		/// </summary>
		object Value { get; }
	}

	/// <summary>
	/// A watch that carries a tag of its user and tells of changes.
	/// </summary>
	public interface IOnlineVarRef2 : IOnlineVarRef
	{
		/// <summary>
		/// Anything the user of the watch keeps with it.
		/// </summary>
		object Tag { get; set; }

		/// <summary>
		/// Raised when the value or the state changes; the sender is the watch.
		/// </summary>
		event OnlineVarRefEventHandler Changed;
	}

	/// <summary>
	/// The handler of <see cref="IOnlineVarRef2.Changed"/>; the sender is the watch.
	/// </summary>
	public delegate void OnlineVarRefEventHandler(object sender, EventArgs e);

	/// <summary>
	/// The state of a watch.
	/// </summary>
	public enum VarRefState
	{
		/// <summary>
		/// The value is read from the application.
		/// </summary>
		OK,
		/// <summary>
		/// The same as <see cref="OK"/>.
		/// </summary>
		Ok = OK,
		/// <summary>
		/// No application is online, so there is no value.
		/// </summary>
		NotLoggedIn
	}
}
