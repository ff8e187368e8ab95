// Stand-in for the absent host framework: the factories of chart elements and of new charts.
using System;
using System.Drawing;
using System.IO;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ImplementationObject;

namespace PELTELOR.ElreVia.SFCObject
{
	/// <summary>
	/// Creates chart elements with their attributes (set to their defaults) and tells about the element classes.
	/// </summary>
	[TypeGuid("{0695670C-0C71-4D42-A68B-39291764AF1B}")]
	public class SFCElementFactory : ISFCElementFactory2
	{
		private static Icon s_blankIcon;

		/// <summary>
		/// A new empty segment.
		/// </summary>
		public ISFCSegment CreateSegment()
		{
			return new SFCSegment();
		}

		/// <summary>
		/// A new step with the given name.
		/// </summary>
		public ISFCStep CreateStep(string stName)
		{
			return WithAttributes(new SFCStep(), SFCAttributeCatalog.STEP_ATTRIBUTES, stName);
		}

		/// <summary>
		/// A new transition with the given condition.
		/// </summary>
		public ISFCTransition CreateTransition(string stCondition)
		{
			return WithAttributes(new SFCTransition(), SFCAttributeCatalog.NAMED_ATTRIBUTES, stCondition);
		}

		/// <summary>
		/// A new branch without arms.
		/// </summary>
		public ISFCBranch CreateBranch(bool bParallel)
		{
			SFCBranch branch = WithAttributes(new SFCBranch(), SFCAttributeCatalog.BRANCH_ATTRIBUTES, string.Empty);
			branch.GetAttribute(SFCAttributeCatalog.PARALLEL).Value.Value = bParallel ? "TRUE" : "FALSE";
			return branch;
		}

		/// <summary>
		/// A new jump to the given step.
		/// </summary>
		public ISFCJump CreateJump(string stTarget)
		{
			return WithAttributes(new SFCJump(), SFCAttributeCatalog.NAMED_ATTRIBUTES, stTarget);
		}

		/// <summary>
		/// A new macro with an empty body.
		/// </summary>
		public ISFCMacro CreateMacro(string stName)
		{
			return WithAttributes(new SFCMacro(), SFCAttributeCatalog.NAMED_ATTRIBUTES, stName);
		}

		/// <summary>
		/// A new action association.
		/// </summary>
		public ISFCActionAssociation CreateActionAssociation(string stQualifier, string stActionName)
		{
			SFCActionAssociation association = WithAttributes(new SFCActionAssociation(), SFCAttributeCatalog.ASSOCIATION_ATTRIBUTES, stActionName);
			association.Qualifier.Value.Value = stQualifier;
			return association;
		}

		/// <summary>
		/// One new element of each class.
		/// </summary>
		public ISFCElement[] ClassElements
		{
			get
			{
				return new ISFCElement[]
				{
					CreateStep("Step"), CreateTransition("TRUE"), CreateActionAssociation("N", "Action"),
					CreateJump("Step"), CreateMacro("Macro"), CreateBranch(false)
				};
			}
		}

		/// <summary>
		/// The name of the element's class.
		/// </summary>
		public string GetElementClassName(ISFCElement element)
		{
			string stKey = GetElementClassKey(element);
			return stKey == "ActionAssociation" ? "Action association" : stKey;
		}

		/// <summary>
		/// The key of the element's class (Step, Transition, ActionAssociation, Jump, Macro, Branch, Segment).
		/// </summary>
		public string GetElementClassKey(ISFCElement element)
		{
			if (element is ISFCStep)
				return "Step";
			if (element is ISFCTransition)
				return "Transition";
			if (element is ISFCActionAssociation)
				return "ActionAssociation";
			if (element is ISFCJump)
				return "Jump";
			if (element is ISFCMacro)
				return "Macro";
			if (element is ISFCBranch)
				return "Branch";
			if (element is ISFCSegment)
				return "Segment";
			return element != null ? element.GetType().Name : string.Empty;
		}

		/// <summary>
		/// A blank 16x16 icon.
		/// </summary>
		public Icon GetElementClassIcon(ISFCElement element)
		{
			if (s_blankIcon == null)
				s_blankIcon = CreateBlankIcon();
			return s_blankIcon;
		}

		private static T WithAttributes<T>(T element, Guid[] attributeIds, string stName) where T : SFCElement
		{
			foreach (Guid attributeId in attributeIds)
				element.AddAttribute(new SFCAttribute(attributeId, attributeId == SFCAttributeCatalog.NAME ? stName : SFCAttributeCatalog.GetDefault(attributeId)));
			return element;
		}

		/// <summary>
		/// A fully transparent 16x16 icon of 32 bits per pixel, read from icon file bytes.
		/// </summary>
		private static Icon CreateBlankIcon()
		{
			const int nSize = 16;
			int nImageBytes = 40 + nSize * nSize * 4 + nSize * 4;
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write((short)0);			// reserved
			writer.Write((short)1);			// type: icon
			writer.Write((short)1);			// one image
			writer.Write((byte)nSize);		// width
			writer.Write((byte)nSize);		// height
			writer.Write((byte)0);			// no palette
			writer.Write((byte)0);			// reserved
			writer.Write((short)1);			// planes
			writer.Write((short)32);		// bits per pixel
			writer.Write(nImageBytes);		// image size
			writer.Write(22);				// image offset
			writer.Write(40);				// bitmap header size
			writer.Write(nSize);			// width
			writer.Write(nSize * 2);		// height of colour and mask
			writer.Write((short)1);			// planes
			writer.Write((short)32);		// bits per pixel
			writer.Write(new byte[24]);		// no compression, sizes and colours left 0
			writer.Write(new byte[nSize * nSize * 4]);	// transparent pixels
			byte[] mask = new byte[nSize * 4];
			for (int i = 0; i < mask.Length; i++)
				mask[i] = 0xFF;
			writer.Write(mask);
			writer.Flush();
			stream.Position = 0;
			return new Icon(stream);
		}
	}

	/// <summary>
	/// The language SFC: creates a new chart with an initial step "Init", a transition "TRUE" and a jump back to "Init".
	/// </summary>
	[TypeGuid("{A31C2A17-F062-4991-820F-3BB4597B04B7}")]
	public class SFCImplementationObjectFactory : IImplementationObjectFactory, IRequiresState
	{
		/// <summary>
		/// The language's name.
		/// </summary>
		public string Name
		{
			get { return "Sequential Function Chart (SFC)"; }
		}

		/// <summary>
		/// A new chart: Init (initial step), TRUE, jump to Init.
		/// </summary>
		public IObject Create()
		{
			SFCElementFactory factory = new SFCElementFactory();
			SFCImplementationObject chart = new SFCImplementationObject();
			ISFCStep init = factory.CreateStep("Init");
			init.GetAttribute(SFCAttributeCatalog.INITSTEP).Value.Value = "TRUE";
			chart.Root.AppendElement(init);
			chart.Root.AppendElement(factory.CreateTransition("TRUE"));
			chart.Root.AppendElement(factory.CreateJump("Init"));
			return chart;
		}
	}
}
