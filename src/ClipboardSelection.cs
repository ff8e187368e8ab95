using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// Holds the selection of a <see cref="SFCEditor"/> copied to the clipboard.
	/// </summary>
	[TypeGuid("{637D748A-272B-449a-AD3C-35E01D938D85}"), StorageVersion("3.3.0.0")]
	public class ClipboardSelection : GenericObject2
	{
		// fields
		[DefaultSerialization("UnselectedBranch"), DefaultDuplication(DuplicationMethod.Shallow), StorageVersion("3.3.0.0")]
		private bool _bUnselectedBranch; // stores whether an unselected branch was copied
		private int _nProjectHandle; // the project handle
		private Guid _guidObject; // the guid of the SFC object
		[DefaultSerialization("Elements"), DefaultDuplication(DuplicationMethod.Deep), StorageVersion("3.3.0.0"), StorageSaveAsNonGenericCollection("3.3.0.0-3.5.0.255")]
		private LList<ISFCElement> _elements = new LList<ISFCElement>();
		private bool _bActionsOnly = true; // stores whether the selection contains actions only

		/// <summary>
		/// Initializes an instance of <see cref="ClipboardSelection"/>.
		/// </summary>
		public ClipboardSelection()
		{
		}

		/// <summary>
		/// Initializes an instance of <see cref="ClipboardSelection"/>.
		/// </summary>
		/// <param name="nProjectHandle">The project handle of the SFC editor.</param>
		/// <param name="guidObject">The guid of the SFC object.</param>
		public ClipboardSelection (int nProjectHandle, Guid guidObject)
		{
			_nProjectHandle = nProjectHandle;
			_guidObject = guidObject;
		}

		/// <summary>
		/// Gets an indicator whether an unselected branch is included in this selection.
		/// </summary>
		public bool UnselectedBranch
		{
			get { return _bUnselectedBranch; }
			set { _bUnselectedBranch = value; }
		}

		/// <summary>
		/// Gets the elements of this selection.
		/// </summary>
		public ISFCElement[] Elements
		{
			get
			{
				// An empty selection gives null, not an empty array.
				if (_elements.Count > 0)
					return _elements.ToArray ();
				else
					return null;
			}
		}

		/// <summary>
		/// Gets the data identifier for data clipped to the SFC clipboard.
		/// </summary>
		public string DataId
		{
			get
			{
				if (_bActionsOnly)
					return Common.CLIPBOARDDATA_SFCACTIONLIST;
				else
					return Common.CLIPBOARDDATA_SFCSEGMENT;
			}
		}

		/// <summary>
		/// Adds an element to this selection.
		/// </summary>
		/// <param name="element">An SFC element.</param>
		public void AddElement (ISFCElement element)
		{
			if (element == null)
				throw new ArgumentNullException ("element");

			// One element that is not an action association turns the selection into a segment for
			// the rest of its life; the flag is never set back.
			if (!typeof (ISFCActionAssociation).IsAssignableFrom (element.GetType ()))
				_bActionsOnly = false;

			IEmbeddedObjectsReferenceCollector collector = APEnvironment.CreateSFCEmbeddedObjectsReferenceCollector ();
			collector.Initialize (_nProjectHandle, _guidObject, ObjectsCollectorModes.All, true);
			element.Accept (collector);

			// References are made distinct by a guid comparer, so an object referenced more than
			// once is cloned and attached once only.
			foreach (ISFCObjectReference embedded in collector.References.ToHashSet (new RefGuidComparer ()))
			{
				// The embedded object is read from the project and cloned onto the element, so the
				// clipboard copy carries its action code and properties instead of only a
				// reference.
				if (embedded.Step is ISFCStep2)
				{
					IMetaObject meta = APEnvironment.ObjectMgr.GetObjectToRead (_nProjectHandle, embedded.ObjectGuid);
					// A reference whose object can no longer be read is skipped and the element is
					// still added.
					if (meta == null)
						continue;
					IObject clone = meta.Object.Clone () as IObject;
					IObjectProperty[] properties = meta.Properties;
					switch (embedded.RefType)
					{
						// The property list is cleared before the copy, so adding the same element
						// again replaces the properties rather than appending them.
						case SFCReferencedObjectType.Main:
							((ISFCStep2)embedded.Step).EmbeddedMainAction = clone;
							((ISFCStep2)embedded.Step).EmbeddedMainActionProperties.Clear ();
							((LList<IObjectProperty>)((ISFCStep2)embedded.Step).EmbeddedMainActionProperties).AddRange (properties);
							break;
						case SFCReferencedObjectType.Entry:
							((ISFCStep2)embedded.Step).EmbeddedEntryAction = clone;
							((ISFCStep2)embedded.Step).EmbeddedEntryActionProperties.Clear ();
							((LList<IObjectProperty>)((ISFCStep2)embedded.Step).EmbeddedEntryActionProperties).AddRange (properties);
							break;
						case SFCReferencedObjectType.Exit:
							((ISFCStep2)embedded.Step).EmbeddedExitAction = clone;
							((ISFCStep2)embedded.Step).EmbeddedExitActionProperties.Clear ();
							((LList<IObjectProperty>)((ISFCStep2)embedded.Step).EmbeddedExitActionProperties).AddRange (properties);
							break;
					}
				}
				else if (embedded.Transition is ISFCTransition2)
				{
					ISFCTransition2 trans2 = (ISFCTransition2)embedded.Transition;
					System.Diagnostics.Debug.Assert (embedded.RefType == SFCReferencedObjectType.Transition);

					IMetaObject meta = APEnvironment.ObjectMgr.GetObjectToRead (_nProjectHandle, embedded.ObjectGuid);
					if (meta != null)
					{
						IObject clone = meta.Object.Clone () as IObject;
						IObjectProperty[] properties = meta.Properties;

						trans2.EmbeddedTransition = clone;
						trans2.EmbeddedTransitionProperties.Clear ();
						((LList<IObjectProperty>)trans2.EmbeddedTransitionProperties).AddRange (properties);
					}
				}
			}

			// The element is added only after its embedded objects are attached; if the collector
			// or the reads throw, nothing is added.
			_elements.Add (element);
		}
	}
}
