/*
 * Builds the SFC version of the POU editor. Create makes a POU editor, pairs it with a new
 * SFCEditor and returns the POU editor as the view. AcceptsObjectType limits this factory to POU
 * objects whose embedded types are a variable declaration followed by an SFC implementation.
 */
using System;
using System.Drawing;
using System.Text;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// Factory for the POU-editor
	/// </summary>
	[TypeGuid("{66F6B514-42CD-40aa-BEF8-084BCB3B2D05}")]
	public class SFCPOUEditorFactory : PELTELOR.ElreVia.Core.Views.IModelessEditorViewFactory
    {
		public IEditorView Create()
		{
            PELTELOR.ElreVia.POUEditor.IPOUEditor poueditor = APEnvironment.CreatePOUEditor();
            SFCEditor sfceditor = new SFCEditor();
            // The two editors are initialized with each other, the SFC editor first. Every SFC
            // editor shares the one static implementation object provider.
            sfceditor.Initialize(poueditor, SFC_IMPLEMENTATION_OBJECT_PROVIDER);
            poueditor.Initialize(sfceditor);
            return poueditor;
		}
        private static readonly PELTELOR.ElreVia.SFCObject.ISFCImplementationObjectProvider SFC_IMPLEMENTATION_OBJECT_PROVIDER = new SFCPOUImplementationObjectProvider();

		
		public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
		{
			// The order of the embedded types matters. [IVarDeclObject, ISFCImplementationObject]
			// is accepted; the reversed pair, a null array or an array of any other length is
			// rejected.
			return typeof(PELTELOR.ElreVia.POUObject.IPOUObject).IsAssignableFrom(objectType) && embeddedObjectTypes != null && 
                embeddedObjectTypes.Length == 2 && typeof(PELTELOR.ElreVia.VarDeclObject.IVarDeclObject).IsAssignableFrom(embeddedObjectTypes[0]) && typeof(PELTELOR.ElreVia.SFCObject.ISFCImplementationObject).IsAssignableFrom(embeddedObjectTypes[1]);
		}

		public Icon LargeIcon
		{
			// There is no separate large icon; both properties return the small SFC icon.
			get			{				return SmallIcon;			}
		}

		public string Description
		{
			get{				return Strings.GetString("POUEditor.Factory.Description");			}
		}

		public string Name
		{
			get{				return Strings.GetString("POUEditor.Factory.Name");			}
		}

		public Icon SmallIcon
		{
			get{				return Strings.GetIcon("SFCSmall.ico");			}
		}

		/// <summary>
		/// Gibt ein eindeutiges Kennzeichen der Guid für diesen Typ zurück
		/// </summary>
		public static Guid TypeGuid 
		{
			get { return ((TypeGuidAttribute)typeof(SFCPOUEditorFactory).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; }
		}
	}
}
