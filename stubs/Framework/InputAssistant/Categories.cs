// Stand-in for the absent host framework: the input assistant categories (variables, steps, actions, transitions) and the IntelliSense builder.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TransitionObject;

namespace PELTELOR.ElreVia.InputAssistant
{
	/// <summary>
	/// A name with its icon, type and comment.
	/// </summary>
	internal class InputAssistantItem : IInputAssistantItem2
	{
		/// <summary>
		/// Creates a selectable item.
		/// </summary>
		public InputAssistantItem(string stName, Icon icon, string stType, string stComment)
		{
			Name = stName;
			Icon = icon;
			Type = stType;
			Comment = stComment;
		}

		/// <summary>
		/// Always true.
		/// </summary>
		public bool Selectable
		{
			get { return true; }
		}

		/// <summary>
		/// The name.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The icon.
		/// </summary>
		public Icon Icon { get; private set; }

		/// <summary>
		/// The type shown in the input assistant, or null.
		/// </summary>
		public string Type { get; private set; }

		/// <summary>
		/// The comment, or null.
		/// </summary>
		public string Comment { get; private set; }
	}

	/// <summary>
	/// What the categories share: the icons, the filter and the sub-object items.
	/// </summary>
	internal static class CategoryHelper
	{
		private static Dictionary<string, Icon> s_icons = new Dictionary<string, Icon>();

		/// <summary>
		/// The embedded icon of the file name.
		/// </summary>
		public static Icon GetIcon(string stFile)
		{
			lock (s_icons)
			{
				Icon icon;
				if (!s_icons.TryGetValue(stFile, out icon))
				{
					using (System.IO.Stream stream = typeof(CategoryHelper).Assembly.GetManifestResourceStream("PELTELOR.ElreVia.InputAssistant." + stFile))
						icon = stream != null ? new Icon(stream) : null;
					s_icons[stFile] = icon;
				}
				return icon;
			}
		}

		/// <summary>
		/// True where the name contains the filter (ignoring case) or the filter is empty.
		/// </summary>
		public static bool Matches(string stName, string stFilter)
		{
			return string.IsNullOrEmpty(stFilter) || stName.IndexOf(stFilter, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>
		/// The items for the sub-objects of the object's POU of the given type.
		/// </summary>
		public static IInputAssistantItem[] GetSubObjectItems(Type type, string stIcon, string stKind, string stFilter, int nProjectHandle, Guid objectGuid)
		{
			IMetaObjectStub pou = LanguageModelManager.Instance.GetPOUStub(nProjectHandle, objectGuid);
			if (pou == null)
				return new IInputAssistantItem[0];
			IObjectManager objectMgr = LanguageModelManager.Instance.ObjectMgr;
			return pou.SubObjectGuids.Select(g => objectMgr.GetMetaObjectStub(nProjectHandle, g))
				.Where(s => s != null && type.IsAssignableFrom(s.ObjectType) && Matches(s.Name, stFilter))
				.Select(s => (IInputAssistantItem)new InputAssistantItem(s.Name, GetIcon(stIcon), stKind, stKind + " of " + pou.Name)).ToArray();
		}
	}

	/// <summary>
	/// The variables declared in the declaration of the object's POU (and of the object itself).
	/// </summary>
	public class VariablesInputAssistantCategory : IInputAssistantCategory
	{
		/// <summary>
		/// "Variables".
		/// </summary>
		public string Name
		{
			get { return "Variables"; }
		}

		/// <summary>
		/// The declared variables visible in the object, with their types and comments.
		/// </summary>
		public IInputAssistantItem[] GetItems(string stFilter, int nProjectHandle, Guid objectGuid)
		{
			LanguageModelManager manager = LanguageModelManager.Instance;
			Signature scope = manager.GetSignature(nProjectHandle, objectGuid);
			if (scope == null)
				return new IInputAssistantItem[0];
			return manager.GetVisibleVariables(scope).Select(i => (Variable)i.Variable)
				.Where(v => !v.GetFlag(VarFlag.Implicit) && CategoryHelper.Matches(v.Name, stFilter))
				.Select(v => (IInputAssistantItem)new InputAssistantItem(v.Name, CategoryHelper.GetIcon("VariableItem.ico"), v.Type, v.Comment)).ToArray();
		}
	}

	/// <summary>
	/// The steps of the object's chart (an SFC POU or action).
	/// </summary>
	public class StepsInputAssistantCategory : IInputAssistantCategory
	{
		/// <summary>
		/// "Steps".
		/// </summary>
		public string Name
		{
			get { return "Steps"; }
		}

		/// <summary>
		/// The step names in chart order.
		/// </summary>
		public IInputAssistantItem[] GetItems(string stFilter, int nProjectHandle, Guid objectGuid)
		{
			return LanguageModelManager.Instance.GetSteps(nProjectHandle, objectGuid).Distinct(StringComparer.OrdinalIgnoreCase)
				.Where(s => CategoryHelper.Matches(s, stFilter))
				.Select(s => (IInputAssistantItem)new InputAssistantItem(s, CategoryHelper.GetIcon("StepItem.ico"), "Step", null)).ToArray();
		}
	}

	/// <summary>
	/// The action objects of the object's POU.
	/// </summary>
	public class ActionsInputAssistantCategory : IInputAssistantCategory
	{
		/// <summary>
		/// "Actions".
		/// </summary>
		public string Name
		{
			get { return "Actions"; }
		}

		/// <summary>
		/// The action names.
		/// </summary>
		public IInputAssistantItem[] GetItems(string stFilter, int nProjectHandle, Guid objectGuid)
		{
			return CategoryHelper.GetSubObjectItems(typeof(IActionObject), "ActionItem.ico", "Action", stFilter, nProjectHandle, objectGuid);
		}
	}

	/// <summary>
	/// The transition objects of the object's POU.
	/// </summary>
	public class TransitionsInputAssistantCategory : IInputAssistantCategory
	{
		/// <summary>
		/// "Transitions".
		/// </summary>
		public string Name
		{
			get { return "Transitions"; }
		}

		/// <summary>
		/// The transition names.
		/// </summary>
		public IInputAssistantItem[] GetItems(string stFilter, int nProjectHandle, Guid objectGuid)
		{
			return CategoryHelper.GetSubObjectItems(typeof(ITransitionObject), "TransitionItem.ico", "Transition", stFilter, nProjectHandle, objectGuid);
		}
	}

	/// <summary>
	/// Gathers the items of the categories for IntelliSense.
	/// </summary>
	[TypeGuid("{5C0E9D4B-2A61-4F37-8E6D-1B9C3A7F2E40}")]
	internal class IntelliSenseBuilder : IIntelliSenseBuilder
	{
		private IInputAssistantCategory[] _categories;

		/// <summary>
		/// The categories asked; null for none.
		/// </summary>
		public IInputAssistantCategory[] Categories
		{
			set { _categories = value; }
		}

		/// <summary>
		/// The items of all categories, in category order; never null.
		/// </summary>
		public IInputAssistantItem[] GetItems(string stFilter, int nProjectHandle, Guid objectGuid)
		{
			if (_categories == null)
				return new IInputAssistantItem[0];
			return _categories.Where(c => c != null).SelectMany(c => c.GetItems(stFilter, nProjectHandle, objectGuid)).ToArray();
		}
	}
}
