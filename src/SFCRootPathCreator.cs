/*
 * Builds the chain of ids from the top of an SFC down to a start element. Visiting an element puts
 * its id at the front of RootPath, then looks up its parent by IdParent in the implementation
 * object and visits that. The walk stops when the lookup finds no element or finds a
 * non-container. With bNoActions set, action association ids are left out, but their parents are
 * still walked.
 */
using PELTELOR.ElreVia;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.SFCEditor;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{	internal class SFCRootPathCreator : ISFCElementVisitor
	{
		private ISFCImplementationObject _impl;
		private LList<long> _rootpath = new LList<long>();
		private bool _bNoActions;

		public SFCRootPathCreator(ISFCImplementationObject impl, bool bNoActions)
		{
			_impl = impl;
			_bNoActions = bNoActions;
		}

		public LList<long> RootPath
		{
			get
			{
				return _rootpath;
			}
		}

		private void Process(ISFCElement element)
		{
			// Inserting at the front turns the upward walk into a top-down path; for example, step
			// 5 in segment 3 in branch 1 gives [1, 3, 5].
			_rootpath.Insert(0, element.Id);
		}

		private ISFCContainer GetParent(ISFCElement element)
		{
			// The 'as' cast yields null for a missing id or a non-container, and a null parent
			// ends the walk.
			return _impl.GetElement(element.IdParent) as ISFCContainer;
		}

		public void VisitSegment(ISFCSegment sfcsegment)
		{
			Process(sfcsegment);
			ISFCElement element = GetParent(sfcsegment);
			if (element != null)
				element.Accept(this);
		}

		public void VisitBranch(ISFCBranch sfcbranch)
		{
			Process(sfcbranch);
			ISFCElement element = GetParent(sfcbranch);
			if (element != null)
				element.Accept(this);
		}

		public void VisitTransition(ISFCTransition sfctrans)
		{
			Process(sfctrans);
			ISFCElement element = GetParent(sfctrans);
			if (element != null)
				element.Accept(this);
		}

		public void VisitJump(ISFCJump sfcjump)
		{
			Process(sfcjump);
			ISFCElement element = GetParent(sfcjump);
			if (element != null)
				element.Accept(this);
		}

		public void VisitStep(ISFCStep sfcstep)
		{
			Process(sfcstep);
			ISFCElement element = GetParent(sfcstep);
			if (element != null)
				element.Accept(this);
		}

		public void VisitActionAssociation(ISFCActionAssociation sfcaa)
		{
			if (!_bNoActions)
				Process(sfcaa);
			ISFCElement element = GetParent(sfcaa);
			if (element != null)
				element.Accept(this);
		}

		public void VisitMacro(ISFCMacro sfcmacro)
		{
			Process(sfcmacro);
			ISFCElement element = GetParent(sfcmacro);
			if (element != null)
				element.Accept(this);
		}
	}
}
