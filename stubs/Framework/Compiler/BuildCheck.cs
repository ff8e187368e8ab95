// Stand-in for the absent host framework: the compiler's check of the charts (unknown identifiers).
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Utilities;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.Compiler
{
	/// <summary>
	/// The category of the messages of Build.
	/// </summary>
	[TypeGuid("{97F48D64-A2A3-4856-B640-75C046E37EA9}")]
	public class CompileMessageCategory : IMessageCategory
	{
		/// <summary>
		/// The name shown with its messages.
		/// </summary>
		public string Text
		{
			get { return "Build"; }
		}
	}

	/// <summary>
	/// The category of the messages of the check that runs when an editor is saved.
	/// </summary>
	[TypeGuid("{217bc73e-759b-4a3c-bfa1-991c938a6541}")]
	public class PreCompileMessageCategory : IMessageCategory
	{
		/// <summary>
		/// The name shown with its messages.
		/// </summary>
		public string Text
		{
			get { return "Pre-check"; }
		}
	}

	/// <summary>
	/// Checks the charts of POUs and actions: every identifier in a transition condition and every
	/// action name must be declared in the POU or be held by it (a step, an action, a transition
	/// object); each one that is not gives an error whose position is the element.
	/// </summary>
	public static class BuildCheck
	{
		/// <summary>
		/// The messages of Build.
		/// </summary>
		public static readonly IMessageCategory CompileCategory = new CompileMessageCategory();

		/// <summary>
		/// The messages of the check on save.
		/// </summary>
		public static readonly IMessageCategory PreCompileCategory = new PreCompileMessageCategory();

		private static bool s_bPreCheckStarted;

		private static IMessageStorage2 Storage
		{
			get { return CM.Singleton.GetSharedInstance<IMessageStorage2>(null); }
		}

		/// <summary>
		/// Checks every chart of the project and puts the messages, and a summary, into the compile
		/// category in place of those there; returns the number of errors.
		/// </summary>
		public static int Build(int nProjectHandle)
		{
			IObjectManager om = CM.Singleton.GetSharedInstance<IObjectManager>(null);
			List<IMessage> messages = new List<IMessage>();
			foreach (IMetaObjectStub stub in LanguageModelManager.Instance.GetStubs(nProjectHandle, om.GetRootObjectGuids(nProjectHandle)))
				messages.AddRange(Check(nProjectHandle, stub.ObjectGuid));
			Storage.ClearMessages(CompileCategory);
			foreach (IMessage message in messages)
				Storage.AddMessage(CompileCategory, message);
			Storage.AddMessage(CompileCategory, new SimpleMessage(nProjectHandle, Guid.Empty, 0, Severity.Information,
				string.Format("Build finished: {0} error(s).", messages.Count)));
			return messages.Count;
		}

		/// <summary>
		/// From now on, storing an object (saving its editor) runs the pre-check of the charts of
		/// its POU: the POU and the objects under it, whose names the POU declares.
		/// </summary>
		public static void StartPreCheck()
		{
			if (s_bPreCheckStarted)
				return;
			s_bPreCheckStarted = true;
			LanguageModelManager lm = LanguageModelManager.Instance;
			// The language model's object manager: its own handler, added first, drops the built
			// signatures before the check reads them.
			lm.ObjectMgr.ObjectModified += delegate(object sender, ObjectModifiedEventArgs e)
			{
				IMetaObjectStub pou = lm.GetPOUStub(e.ProjectHandle, e.ObjectGuid);
				if (pou == null)
					return;
				foreach (IMetaObjectStub stub in lm.GetStubs(e.ProjectHandle, new[] { pou.ObjectGuid }))
					PreCheck(e.ProjectHandle, stub.ObjectGuid);
			};
		}

		/// <summary>
		/// Checks the chart of the object and puts the messages into the pre-check category in
		/// place of the object's messages there.
		/// </summary>
		private static void PreCheck(int nProjectHandle, Guid objectGuid)
		{
			IList<IMessage> messages = Check(nProjectHandle, objectGuid);
			Storage.RemoveMessages(PreCompileCategory, m => m.ObjectGuid == objectGuid);
			foreach (IMessage message in messages)
				Storage.AddMessage(PreCompileCategory, message);
		}

		/// <summary>
		/// The errors of the chart of a POU or action; none for other objects.
		/// </summary>
		private static IList<IMessage> Check(int nProjectHandle, Guid objectGuid)
		{
			List<IMessage> messages = new List<IMessage>();
			IObjectManager om = CM.Singleton.GetSharedInstance<IObjectManager>(null);
			ISFCImplementationObject chart = LanguageModelManager.GetImplementation(om.GetObjectToRead(nProjectHandle, objectGuid).Object) as ISFCImplementationObject;
			if (chart == null)
				return messages;

			ILanguageModelManager9 lm = CM.Singleton.GetSharedInstance<ILanguageModelManager9>(null);
			IPreCompileContext context;
			ISignature signature = lm.FindSignature(objectGuid, out context);
			if (signature == null)
				return messages;
			string stObject = om.GetMetaObjectStub(nProjectHandle, objectGuid).Name;

			foreach (ISFCElement element in ChartElementCollector.Collect(chart))
			{
				bool bAction = element is ISFCActionAssociation;
				if (!bAction && !(element is ISFCTransition))
					continue;
				foreach (string stName in GetIdentifiers(lm, element.Name.Value.Value, bAction))
				{
					if (context.GetIdentifierInfo(signature.ObjectGuid, stName) == null)
					{
						messages.Add(new SimpleMessage(nProjectHandle, objectGuid, PositionHelper.CombinePosition(element.Id, 0), Severity.Error,
							string.Format(bAction ? "{0}: the action '{1}' is not declared." : "{0}: the identifier '{1}' in the transition condition is not declared.", stObject, stName)));
					}
				}
			}
			return messages;
		}

		/// <summary>
		/// The identifiers of a text that name something of the POU: not those after a '.' (members);
		/// of an action name only the first.
		/// </summary>
		private static List<string> GetIdentifiers(ILanguageModelManager9 lm, string stText, bool bFirstOnly)
		{
			List<string> names = new List<string>();
			IScanner scanner = lm.CreateScanner(stText, false, false, false, false);
			IToken previous = null;
			IToken token;
			for (scanner.GetNext(out token); token.Type != TokenType.EndOfText; scanner.GetNext(out token))
			{
				bool bMember = previous != null && previous.Type == TokenType.Operator && previous.Text == ".";
				if (token.Type == TokenType.Ident && !bMember && !names.Contains(token.Text))
				{
					names.Add(token.Text);
					if (bFirstOnly)
						break;
				}
				previous = token;
			}
			return names;
		}
	}
}
