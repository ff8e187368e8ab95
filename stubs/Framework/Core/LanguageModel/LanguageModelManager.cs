// Stand-in for the absent host framework: the language model, built from the POUs' declaration texts and charts.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.TransitionObject;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
	/// <summary>
	/// What an identifier stands for.
	/// </summary>
	internal class IdentifierInfo : IIdentifierInfo
	{
		/// <summary>
		/// A variable declared in a signature.
		/// </summary>
		public IdentifierInfo(Variable variable, Signature owner)
		{
			Name = variable.Name;
			Comment = variable.Comment;
			Flags = IdentifierInfoFlags.Var;
			Variable = variable;
			Signature = owner;
		}

		/// <summary>
		/// A POU, action, transition or function block.
		/// </summary>
		public IdentifierInfo(Signature signature)
		{
			Name = signature.Name;
			Comment = signature.Kind;
			Flags = IdentifierInfoFlags.Signature;
			Signature = signature;
		}

		/// <summary>
		/// The identifier.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Its comment, or null.
		/// </summary>
		public string Comment { get; private set; }

		/// <summary>
		/// Variable or signature.
		/// </summary>
		public IdentifierInfoFlags Flags { get; private set; }

		/// <summary>
		/// The variable, or null.
		/// </summary>
		public IVariable Variable { get; private set; }

		/// <summary>
		/// The declaring signature of a variable, else the signature named.
		/// </summary>
		public ISignature Signature { get; private set; }
	}

	/// <summary>
	/// The reference to a variable of a running application.
	/// </summary>
	internal class VarRef : IVarRef
	{
		/// <summary>
		/// The full name asked for.
		/// </summary>
		public string FullName { get; set; }

		/// <summary>
		/// The variable as an expression.
		/// </summary>
		public IExpression Expression { get; set; }

		/// <summary>
		/// The type, or null.
		/// </summary>
		public ICompiledType Type { get; set; }

		/// <summary>
		/// The path from the POU as declared, or null.
		/// </summary>
		public object AddressInfo { get; set; }

		/// <summary>
		/// True for a constant.
		/// </summary>
		public bool Constant { get; set; }

		/// <summary>
		/// True where the reference has the flag.
		/// </summary>
		public bool GetFlag(VarRefFlag flag)
		{
			return flag == VarRefFlag.Constant && Constant;
		}
	}

	/// <summary>
	/// The precompile context of one project (or of all open projects).
	/// </summary>
	internal class PreCompileContext : IPreCompileContext
	{
		private LanguageModelManager _manager;
		private int _nProjectHandle;

		/// <summary>
		/// Creates the context of a project; -1 for all projects.
		/// </summary>
		public PreCompileContext(LanguageModelManager manager, int nProjectHandle)
		{
			_manager = manager;
			_nProjectHandle = nProjectHandle;
		}

		/// <summary>
		/// Null: a project.
		/// </summary>
		public string LibraryPath
		{
			get { return null; }
		}

		/// <summary>
		/// What the name means inside the signature's object, or null.
		/// </summary>
		public IIdentifierInfo[] GetIdentifierInfo(Guid signatureGuid, string stName)
		{
			Signature scope = _manager.GetSignature(_nProjectHandle, signatureGuid);
			if (scope == null || string.IsNullOrEmpty(stName))
				return null;
			IIdentifierInfo[] infos = _manager.Resolve(scope, stName.Trim(), true).ToArray();
			return infos.Length > 0 ? infos : null;
		}

		/// <summary>
		/// The members of the access path inside the object, or null.
		/// </summary>
		public IIdentifierInfo[] FindSubelements(Guid objectGuid, string stAccessPath, FindSubelementsFlags flags, out bool bCompletelyResolved)
		{
			bCompletelyResolved = false;
			Signature scope = _manager.GetSignature(_nProjectHandle, objectGuid);
			if (scope == null)
				return null;
			string stPath = (stAccessPath ?? string.Empty).Trim().TrimEnd('.');
			if (stPath.Length == 0)
			{
				bCompletelyResolved = true;
				return _manager.GetVisibleIdentifiers(scope).ToArray();
			}
			Signature members = _manager.ResolvePath(scope, stPath.Split('.'), (flags & FindSubelementsFlags.InFiles) != 0);
			if (members == null)
				return null;
			bCompletelyResolved = true;
			return members.Variables.Where(v => !v.GetFlag(VarFlag.Temp)).Select(v => (IIdentifierInfo)new IdentifierInfo(v, members)).ToArray();
		}
	}

	/// <summary>
	/// Lists the steps, action associations and transitions of a chart in chart order, those in
	/// branches and macros included.
	/// </summary>
	internal class ChartElementCollector : ISFCElementVisitor
	{
		private List<ISFCElement> _elements = new List<ISFCElement>();

		/// <summary>
		/// The elements of the implementation where it is a chart, else none.
		/// </summary>
		public static List<ISFCElement> Collect(object implementation)
		{
			ChartElementCollector collector = new ChartElementCollector();
			ISFCImplementation sfc = implementation as ISFCImplementation;
			if (sfc != null && sfc.Root != null)
				sfc.Root.Accept(collector);
			return collector._elements;
		}

		/// <summary>
		/// Visits the elements.
		/// </summary>
		public void VisitSegment(ISFCSegment sfcsegment)
		{
			for (int i = 0; i < sfcsegment.ElementCount; i++)
				sfcsegment.GetElement(i).Accept(this);
		}

		/// <summary>
		/// Visits the arms.
		/// </summary>
		public void VisitBranch(ISFCBranch sfcbranch)
		{
			for (int i = 0; i < sfcbranch.SegmentCount; i++)
				sfcbranch.GetSegment(i).Accept(this);
		}

		/// <summary>
		/// Adds the transition.
		/// </summary>
		public void VisitTransition(ISFCTransition sfctrans)
		{
			_elements.Add(sfctrans);
		}

		/// <summary>
		/// A jump adds nothing.
		/// </summary>
		public void VisitJump(ISFCJump sfcjump)
		{
		}

		/// <summary>
		/// Adds the step and its action associations.
		/// </summary>
		public void VisitStep(ISFCStep sfcstep)
		{
			_elements.Add(sfcstep);
			for (int i = 0; i < sfcstep.ActionCount; i++)
				sfcstep.GetActionAssociation(i).Accept(this);
		}

		/// <summary>
		/// Adds the action association.
		/// </summary>
		public void VisitActionAssociation(ISFCActionAssociation sfcaa)
		{
			_elements.Add(sfcaa);
		}

		/// <summary>
		/// Visits the macro's segment.
		/// </summary>
		public void VisitMacro(ISFCMacro sfcmacro)
		{
			sfcmacro.GetSegment().Accept(this);
		}
	}

	/// <summary>
	/// The language model: scanner and expression parser, and the signatures of the POUs of the open
	/// projects, read from their declaration texts (declared variables), charts (steps, actions)
	/// and sub-objects (actions, transitions). Signatures are built on demand and dropped when an
	/// object changes.
	/// </summary>
	[TypeGuid("{6A1B0B7E-3C55-4E0B-9A43-7C2E51D0F1A9}")]
	internal class LanguageModelManager : ILanguageModelManager9
	{
		private Dictionary<Tuple<int, Guid>, Signature> _signatures = new Dictionary<Tuple<int, Guid>, Signature>();
		private IObjectManager _objectManager;

		/// <summary>
		/// The object manager, whose changes drop the built signatures.
		/// </summary>
		internal IObjectManager ObjectMgr
		{
			get
			{
				if (_objectManager == null)
				{
					_objectManager = ComponentModel.ComponentModel.Singleton.GetSharedInstance<IObjectManager>(null);
					_objectManager.ObjectModified += (s, e) => Invalidate();
					_objectManager.ObjectAdded += (s, e) => Invalidate();
					_objectManager.ObjectRemoved += (s, e) => Invalidate();
					_objectManager.ObjectRenamed += (s, e) => Invalidate();
				}
				return _objectManager;
			}
		}

		/// <summary>
		/// The shared language model.
		/// </summary>
		internal static LanguageModelManager Instance
		{
			get { return (LanguageModelManager)ComponentModel.ComponentModel.Singleton.GetSharedInstance<ILanguageModelManager9>(null); }
		}

		private void Invalidate()
		{
			lock (_signatures)
				_signatures.Clear();
		}

		#region ILanguageModelManager9

		/// <summary>
		/// A scanner over the text.
		/// </summary>
		public IScanner CreateScanner(string stText, bool bWhitespaceTokens, bool bCommentTokens, bool bPragmaTokens, bool bNestedComments)
		{
			return new Scanner(stText, bWhitespaceTokens, bCommentTokens, bPragmaTokens, bNestedComments);
		}

		/// <summary>
		/// A parser over a scanner of this language model.
		/// </summary>
		public IParser CreateParser(IScanner scanner)
		{
			Scanner own = scanner as Scanner;
			if (own == null)
				throw new ArgumentException("The scanner was not made by CreateScanner.", "scanner");
			return new Parser(own);
		}

		/// <summary>
		/// The signature of an object, and the context of its project.
		/// </summary>
		public ISignature FindSignature(Guid objectGuid, out IPreCompileContext context)
		{
			int nProjectHandle = FindProject(objectGuid);
			Signature signature = GetSignature(nProjectHandle, objectGuid);
			context = signature != null ? new PreCompileContext(this, nProjectHandle) : null;
			return signature;
		}

		/// <summary>
		/// The POUs of the project and the built-in function blocks with the name; the sub-objects
		/// of the calling object's POU come first.
		/// </summary>
		public ISignature[] FindSignaturesByName(int nProjectHandle, Guid callingObjectGuid, string stName)
		{
			List<ISignature> result = new List<ISignature>();
			Signature calling = GetSignature(nProjectHandle, callingObjectGuid);
			if (calling != null)
				result.AddRange(GetSubSignatures(calling.Parent ?? calling).Where(s => NameIs(s, stName)));
			result.AddRange(GetPOUSignatures(nProjectHandle).Where(s => NameIs(s, stName)));
			Signature builtin = DeclarationParser.GetBuiltin(stName);
			if (builtin != null && stName.IndexOf('.') < 0)
				result.Add(builtin);
			return result.ToArray();
		}

		/// <summary>
		/// The variables of a signature of this language model.
		/// </summary>
		public IVariable2[] GetAllVariables(ISignature2 signature)
		{
			Signature own = signature as Signature;
			return own != null ? own.Variables.ToArray() : new IVariable2[0];
		}

		/// <summary>
		/// Builds the signatures of all objects of the open projects; with bWait the built ones are
		/// dropped first.
		/// </summary>
		public void ProcessQueuedLibraryPreCompileContexts(bool bWait)
		{
			if (bWait)
				Invalidate();
			foreach (int nHandle in ObjectMgr.ProjectHandles)
			{
				foreach (Signature pou in GetPOUSignatures(nHandle).ToList())
					GetSubSignatures(pou).ToList();
			}
		}

		/// <summary>
		/// The context of the project holding the object; all projects for Guid.Empty.
		/// </summary>
		public IPreCompileContext GetPrecompileContext(Guid objectGuid)
		{
			return new PreCompileContext(this, objectGuid == Guid.Empty ? -1 : FindProject(objectGuid));
		}

		/// <summary>
		/// Resolves "instance path.variable": the first part of the path naming a POU of an open
		/// project starts the variable path inside it ("App.PLC_PRG.Step1.t").
		/// </summary>
		public IVarRef GetVarReference(string stFullName)
		{
			VarRef varRef = new VarRef();
			varRef.FullName = stFullName;
			if (string.IsNullOrEmpty(stFullName))
				return varRef;
			string[] astParts = stFullName.Split('.', '/').Select(s => s.Trim()).ToArray();
			for (int k = 0; k < astParts.Length - 1 && varRef.AddressInfo == null; k++)
			{
				foreach (int nHandle in ObjectMgr.ProjectHandles)
				{
					Signature pou = GetPOUSignatures(nHandle).FirstOrDefault(s => NameIs(s, astParts[k]));
					if (pou != null && ResolveVariable(pou, astParts, k + 1, varRef))
						break;
				}
			}
			varRef.Expression = new AtomExpression(stFullName, varRef.Type);
			return varRef;
		}

		#endregion

		#region Resolution

		private static bool NameIs(ISignature signature, string stName)
		{
			return string.Equals(signature.Name, stName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The handle of the open project holding the object, or -1.
		/// </summary>
		internal int FindProject(Guid objectGuid)
		{
			foreach (int nHandle in ObjectMgr.ProjectHandles)
			{
				if (ObjectMgr.ExistsObject(nHandle, objectGuid))
					return nHandle;
			}
			return -1;
		}

		/// <summary>
		/// The signature of a POU, action or transition object (built once for its project until a
		/// change); a handle of -1 searches all projects; null for other objects.
		/// </summary>
		internal Signature GetSignature(int nProjectHandle, Guid objectGuid)
		{
			if (nProjectHandle < 0)
				nProjectHandle = FindProject(objectGuid);
			if (nProjectHandle < 0 || objectGuid == Guid.Empty)
				return null;
			lock (_signatures)
			{
				Signature signature;
				if (_signatures.TryGetValue(Tuple.Create(nProjectHandle, objectGuid), out signature))
					return signature;
			}
			Signature built = BuildSignature(nProjectHandle, objectGuid);
			lock (_signatures)
				_signatures[Tuple.Create(nProjectHandle, objectGuid)] = built;
			return built;
		}

		private Signature BuildSignature(int nProjectHandle, Guid objectGuid)
		{
			IMetaObjectStub stub = ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
			if (stub == null)
				return null;
			if (typeof(IPOUObject).IsAssignableFrom(stub.ObjectType))
			{
				IPOUObject pou = (IPOUObject)ObjectMgr.GetObjectToRead(nProjectHandle, objectGuid).Object;
				Signature signature = DeclarationParser.Parse(pou.Declaration != null ? pou.Declaration.Text : null, objectGuid);
				if (signature.Name.Length == 0)
					signature.Name = stub.Name;
				signature.ProjectHandle = nProjectHandle;
				List<ISFCElement> elements = ChartElementCollector.Collect(pou.Implementation);
				HashSet<string> actions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach (Guid guidSub in stub.SubObjectGuids)
				{
					IMetaObjectStub sub = ObjectMgr.GetMetaObjectStub(nProjectHandle, guidSub);
					if (typeof(IActionObject).IsAssignableFrom(sub.ObjectType))
					{
						actions.Add(sub.Name);
						elements.AddRange(ChartElementCollector.Collect(GetImplementation(ObjectMgr.GetObjectToRead(nProjectHandle, guidSub).Object)));
					}
					else if (typeof(ITransitionObject).IsAssignableFrom(sub.ObjectType) && signature.FindVariable(sub.Name) == null)
					{
						Variable transition = new Variable(sub.Name, "BOOL");
						transition.Flags.Add(VarFlag.Implicit);
						transition.Attributes.Add(CompileAttributes.ATTRIBUTE_PROPERTY);
						transition.Attributes.Add(CompileAttributes.ATTRIBUTE_TRANSITION);
						transition.Comment = "Transition";
						signature.Variables.Add(transition);
					}
				}
				// Each step and each association of an action the POU holds gives an implicit variable
				// of its structure type, unless a variable of that name is there already.
				foreach (ISFCElement element in elements.Where(e => e is ISFCStep || e is ISFCActionAssociation && actions.Contains(e.VariableName)))
				{
					if (string.IsNullOrEmpty(element.VariableName) || signature.FindVariable(element.VariableName) != null)
						continue;
					Variable variable = new Variable(element.VariableName, element.GetVariableType(null));
					variable.Flags.Add(VarFlag.Implicit);
					variable.Comment = element is ISFCStep ? "Step" : "Action";
					signature.Variables.Add(variable);
				}
				return signature;
			}
			bool bAction = typeof(IActionObject).IsAssignableFrom(stub.ObjectType);
			if (bAction || typeof(ITransitionObject).IsAssignableFrom(stub.ObjectType))
			{
				Signature sub = new Signature(bAction ? "ACTION" : "TRANSITION", stub.Name, objectGuid);
				sub.ProjectHandle = nProjectHandle;
				sub.Parent = GetSignature(nProjectHandle, stub.ParentObjectGuid);
				return sub;
			}
			return null;
		}

		/// <summary>
		/// The implementation of a POU or action object, else null.
		/// </summary>
		internal static object GetImplementation(IObject obj)
		{
			if (obj is IPOUObject)
				return ((IPOUObject)obj).Implementation;
			return obj is IActionObject ? ((IActionObject)obj).Implementation : null;
		}

		/// <summary>
		/// The stubs of the objects and of all objects below them, each before its sub-objects, in
		/// the order of the tree.
		/// </summary>
		internal IEnumerable<IMetaObjectStub> GetStubs(int nProjectHandle, IEnumerable<Guid> objectGuids)
		{
			Stack<Guid> pending = new Stack<Guid>(objectGuids.Reverse());
			while (pending.Count > 0)
			{
				IMetaObjectStub stub = ObjectMgr.GetMetaObjectStub(nProjectHandle, pending.Pop());
				if (stub == null)
					continue;
				yield return stub;
				foreach (Guid guid in Enumerable.Reverse(stub.SubObjectGuids))
					pending.Push(guid);
			}
		}

		/// <summary>
		/// The stub of the object where it is a POU, else of the nearest POU above it; null where
		/// there is none.
		/// </summary>
		internal IMetaObjectStub GetPOUStub(int nProjectHandle, Guid objectGuid)
		{
			for (IMetaObjectStub stub = ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid); stub != null; stub = ObjectMgr.GetMetaObjectStub(nProjectHandle, stub.ParentObjectGuid))
			{
				if (typeof(IPOUObject).IsAssignableFrom(stub.ObjectType))
					return stub;
			}
			return null;
		}

		/// <summary>
		/// The signatures of the POUs of a project (all levels of its tree).
		/// </summary>
		internal IEnumerable<Signature> GetPOUSignatures(int nProjectHandle)
		{
			if (nProjectHandle < 0)
				return Enumerable.Empty<Signature>();
			return GetStubs(nProjectHandle, ObjectMgr.GetRootObjectGuids(nProjectHandle))
				.Where(s => typeof(IPOUObject).IsAssignableFrom(s.ObjectType)).Select(s => GetSignature(nProjectHandle, s.ObjectGuid));
		}

		/// <summary>
		/// The signatures of the action and transition sub-objects of a POU.
		/// </summary>
		internal IEnumerable<Signature> GetSubSignatures(Signature pou)
		{
			IMetaObjectStub stub = pou.ObjectGuid != Guid.Empty ? ObjectMgr.GetMetaObjectStub(pou.ProjectHandle, pou.ObjectGuid) : null;
			if (stub == null)
				yield break;
			foreach (Guid guid in stub.SubObjectGuids)
			{
				Signature sub = GetSignature(pou.ProjectHandle, guid);
				if (sub != null && sub.Parent != null && sub.Parent.ObjectGuid == pou.ObjectGuid)
					yield return sub;
			}
		}

		/// <summary>
		/// The step names of the chart of the object (a POU or an action), in chart order; those of
		/// its POU's chart where the object (a transition, a non-chart action) has none.
		/// </summary>
		internal List<string> GetSteps(int nProjectHandle, Guid objectGuid)
		{
			List<string> steps = new List<string>();
			for (IMetaObjectStub stub = ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid); stub != null && steps.Count == 0; stub = ObjectMgr.GetMetaObjectStub(nProjectHandle, stub.ParentObjectGuid))
			{
				IObject obj = ObjectMgr.GetObjectToRead(nProjectHandle, stub.ObjectGuid).Object;
				steps = ChartElementCollector.Collect(GetImplementation(obj)).OfType<ISFCStep>()
					.Where(s => s.Name != null && s.Name.Value.Value.Trim().Length > 0).Select(s => s.Name.Value.Value.Trim()).ToList();
				if (obj is IPOUObject)
					break;
			}
			return steps;
		}

		/// <summary>
		/// The variables visible in the scope (its own, then those of its POU), with their signatures.
		/// </summary>
		internal IEnumerable<IdentifierInfo> GetVisibleVariables(Signature scope)
		{
			HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			for (Signature s = scope; s != null; s = s.Parent)
			{
				foreach (Variable v in s.Variables)
				{
					if (seen.Add(v.Name))
						yield return new IdentifierInfo(v, s);
				}
			}
		}

		/// <summary>
		/// The variables, sub-objects and POUs visible in the scope.
		/// </summary>
		internal IEnumerable<IdentifierInfo> GetVisibleIdentifiers(Signature scope)
		{
			Signature pou = scope.Parent ?? scope;
			return GetVisibleVariables(scope)
				.Concat(GetSubSignatures(pou).Where(s => s.Kind == "ACTION").Select(s => new IdentifierInfo(s)))
				.Concat(GetPOUSignatures(pou.ProjectHandle).Select(s => new IdentifierInfo(s)));
		}

		/// <summary>
		/// What a name means in the scope: a variable of it or of its POU, an action of the POU, a
		/// POU of the project or (with bGlobal) a built-in function block.
		/// </summary>
		internal IEnumerable<IdentifierInfo> Resolve(Signature scope, string stName, bool bGlobal)
		{
			IdentifierInfo variable = GetVisibleVariables(scope).FirstOrDefault(i => string.Equals(i.Name, stName, StringComparison.OrdinalIgnoreCase));
			if (variable != null)
				yield return variable;
			Signature pou = scope.Parent ?? scope;
			foreach (Signature sub in GetSubSignatures(pou).Where(s => s.Kind == "ACTION" && NameIs(s, stName)))
				yield return new IdentifierInfo(sub);
			if (!bGlobal)
				yield break;
			foreach (Signature other in GetPOUSignatures(pou.ProjectHandle).Where(s => NameIs(s, stName)))
				yield return new IdentifierInfo(other);
		}

		/// <summary>
		/// The signature whose variables are the members of the path ("fb1", "step1", "a[2].b"), or
		/// null where it does not resolve; bGlobal lets the first part name a POU.
		/// </summary>
		internal Signature ResolvePath(Signature scope, string[] astParts, bool bGlobal)
		{
			string stFirst = StripIndex(astParts[0]);
			IdentifierInfo first = Resolve(scope, stFirst, bGlobal).FirstOrDefault();
			if (first == null)
				return null;
			Signature current;
			if (first.Variable != null)
				current = GetTypeSignature(scope, ElementType(first.Variable.Type, astParts[0]));
			else
				current = (Signature)first.Signature;
			for (int i = 1; i < astParts.Length && current != null; i++)
			{
				Variable member = current.FindVariable(StripIndex(astParts[i]));
				current = member != null ? GetTypeSignature(scope, ElementType(member.Type, astParts[i])) : null;
			}
			return current;
		}

		/// <summary>
		/// Resolves the variable path starting at astParts[nStart] inside the POU into varRef.
		/// </summary>
		private bool ResolveVariable(Signature pou, string[] astParts, int nStart, VarRef varRef)
		{
			List<string> path = new List<string> { pou.Name };
			Signature current = pou;
			Variable variable = null;
			for (int i = nStart; i < astParts.Length; i++)
			{
				if (current == null)
					return false;
				variable = current.FindVariable(StripIndex(astParts[i]));
				if (variable == null)
					return false;
				path.Add(variable.Name + astParts[i].Substring(StripIndex(astParts[i]).Length));
				current = i + 1 < astParts.Length ? GetTypeSignature(pou, ElementType(variable.Type, astParts[i])) : null;
			}
			string stType = ElementType(variable.Type, astParts[astParts.Length - 1]);
			varRef.Type = CompiledType.FromDeclaration(stType, st => GetTypeSignature(pou, st) != null);
			varRef.AddressInfo = string.Join(".", path);
			varRef.Constant = variable.GetFlag(VarFlag.Constant);
			return true;
		}

		/// <summary>
		/// The function block (built-in, chart element structure or POU of the project) of a type
		/// name, or null.
		/// </summary>
		internal Signature GetTypeSignature(Signature scope, string stType)
		{
			if (string.IsNullOrEmpty(stType))
				return null;
			Signature builtin = DeclarationParser.GetBuiltin(stType);
			if (builtin != null)
				return builtin;
			Signature pou = scope.Parent ?? scope;
			return GetPOUSignatures(pou.ProjectHandle).FirstOrDefault(s => s.Kind == "FUNCTION_BLOCK" && NameIs(s, stType));
		}

		private static string StripIndex(string stPart)
		{
			int nIndex = stPart.IndexOfAny(new[] { '[', '^' });
			return (nIndex < 0 ? stPart : stPart.Substring(0, nIndex)).Trim();
		}

		/// <summary>
		/// The type reached by the part's indexes and dereferences: "ARRAY[1..3] OF TON" with
		/// "a[2]" gives "TON", "POINTER TO INT" with "p^" gives "INT".
		/// </summary>
		private static string ElementType(string stType, string stPart)
		{
			string stResult = (stType ?? string.Empty).Trim();
			if (stPart.IndexOf('[') >= 0 && stResult.StartsWith("ARRAY", StringComparison.OrdinalIgnoreCase))
			{
				int nOf = stResult.LastIndexOf(" OF ", StringComparison.OrdinalIgnoreCase);
				stResult = nOf >= 0 ? stResult.Substring(nOf + 4).Trim() : stResult;
			}
			if (stPart.IndexOf('^') >= 0 && stResult.StartsWith("POINTER TO ", StringComparison.OrdinalIgnoreCase))
				stResult = stResult.Substring("POINTER TO ".Length).Trim();
			return stResult;
		}

		#endregion
	}
}
