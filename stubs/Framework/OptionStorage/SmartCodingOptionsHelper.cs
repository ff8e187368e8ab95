// Stand-in for the absent host framework: the smart-coding options of the host.
using PELTELOR.ElreVia.Core.Options;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.OptionStorage
{
	/// <summary>
	/// The smart-coding options, kept under the engine root.
	/// </summary>
	public static class SmartCodingOptionsHelper
	{
		private const string SUB_KEY = "SmartCoding";
		private const string ENABLE_PRECOMPILE_CHECK = "EnablePreCompileCheck";

		/// <summary>
		/// True (the default) where editors check their objects while the user edits them.
		/// </summary>
		public static bool EnablePreCompileCheck
		{
			get
			{
				IOptionKey key = CM.Singleton.GetSharedInstance<IOptionStorage>(null).GetRootKey(OptionRoot.Engine).CreateSubKey(SUB_KEY);
				return !key.HasValue(ENABLE_PRECOMPILE_CHECK, typeof(bool)) || (bool)key[ENABLE_PRECOMPILE_CHECK];
			}
		}
	}
}
