// Stand-in for the absent host framework: the structured text language (an implementation object holding its text).
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ImplementationObject
{
	/// <summary>
	/// A body written in structured text: the text.
	/// </summary>
	[TypeGuid("{E6D17963-5103-422B-A91B-288699CBCFA1}")]
	public class STImplementationObject : GenericObject2, IObject
	{
		[DefaultSerialization("Text")]
		private string _stText = string.Empty;

		/// <summary>
		/// The text; null is kept as "".
		/// </summary>
		public string Text
		{
			get { return _stText ?? string.Empty; }
			set { _stText = value ?? string.Empty; }
		}
	}

	/// <summary>
	/// The language ST: creates an empty structured text body.
	/// </summary>
	[TypeGuid("{F5CA312F-0F4D-466F-9205-E6D6BEA1188A}")]
	public class STImplementationObjectFactory : IImplementationObjectFactory
	{
		/// <summary>
		/// The language's name.
		/// </summary>
		public string Name
		{
			get { return "Structured Text (ST)"; }
		}

		/// <summary>
		/// A new empty body.
		/// </summary>
		public IObject Create()
		{
			return new STImplementationObject();
		}
	}
}
