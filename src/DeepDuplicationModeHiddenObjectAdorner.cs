using System;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.TransitionObject;
using System.Reflection;

namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// ObjectHider that hides SFC actions with "DuplicationMode.Deep" property
    /// if setting OptionsHelper.ShowEmbeddedObjects is disabled
    /// and (for now) the ProjectCompare options are disabled as well
    /// </summary>
    [TypeGuid("{084BAECE-21FE-49A8-B3EF-0F8690B15764}")]
    public class DeepDuplicationModeHiddenObjectAdorner : IHiddenObjectAdorner
    {
        #region IHiddenObjectAdorner Members

        /// <summary>
        /// General porpose function to determine whether to hide an object given as an IObject
        /// (default implementation which just returns false)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool ShouldBeHidden(IObject obj)
        {
            // This function is obsolete because it is only called for legacy reasons.
            // In SFC embedded object environment context important to decide to hide,
            // it is passed to ShouldBeHiddenWithContext(object).
            // Default implementation returns false as defined in CG-39140, 2010-01-03
            return false;
        }

        /// <summary>
        /// General porpose function to determine whether to hide an object given as an IMetaObjectStub
        /// </summary>
        /// <param name="mos"></param>
        /// <returns></returns>
        public bool ShouldBeHidden(IMetaObjectStub mos)
        {
            // When embedded objects are set to be shown, nothing is hidden by this adorner.
            if (OptionsHelper.ShowEmbeddedObjects)
            {
                return false;
            }

            // Only actions and transitions whose duplication mode is Deep are hidden; a missing
            // property means the object stays visible.
            if (typeof(IActionObject).IsAssignableFrom(mos.ObjectType))
            {
                IActionObjectDuplicationModeProperty adProp = mos.GetProperty(Common.GUID_ACTION_DUPLICATION_MODE_PROPERTY) as IActionObjectDuplicationModeProperty;
                if (adProp != null)
                {
                    if (adProp.Deep)
                    {
                        return true;
                    }
                }
            }
            else if (typeof(ITransitionObject).IsAssignableFrom(mos.ObjectType))
            {
                ITransitionObjectDuplicationModeProperty tdProp = mos.GetProperty(Common.GUID_TRANSITION_DUPLICATION_MODE_PROPERTY) as ITransitionObjectDuplicationModeProperty;
                if (tdProp != null)
                {
                    if (tdProp.Deep)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// General porpose function to determine whether to hide an object given as its GUID and the location context
        /// </summary>
        /// <param name="projectHandle"></param>
        /// <param name="objectGuid"></param>
        /// <returns></returns>
        public bool ShouldBeHidden(int projectHandle, Guid objectGuid)
        {
            // This function is obsolete because it is only called for legacy reasons.
            // In SFC embedded object environment context important to decide to hide,
            // it is passed to ShouldBeHiddenWithContext(object).
            // Default implementation uses ShouldBeHidden(IMetaObjectStub)
            IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, objectGuid);
            return ShouldBeHidden(mos);
        }

        // define HiddenObjectAdornerParameters instance relevant parts equivalently
        // to HiddenObjectAdornerParameters defined in IToolsOptionsManager.cs
        private enum ObjectHiderContext { None, ProjectCompare } // should be defined equivalently in class HiddenObjectAdornerParameters in IToolsOptionsManager.cs

        /// <summary>
        /// Determine whether to hide an object with parameter passed in generic object.
        /// If we can, we pass an instance of class HiddenObjectAdornerParameters as parameter.
        /// In the future, this may change to internal interface definitions instead of passing
        /// through generic objects, at least for selected adorners.
        /// </summary>
        /// <param name="oContext"></param>
        /// <returns></returns>
        public bool ShouldBeHiddenWithContext(object oContext)
        {
            // early exit if no parameter context passed
            if (oContext == null)
            {
                return false;
            }
            // early exit if context is no instance of the expected parameter class
            if (oContext.GetType().FullName != "PELTELOR.ElreVia.Core.Objects.HiddenObjectAdornerParameters")
            {
                return false;
            }

            ObjectHiderContext context = ObjectHiderContext.None;
            IObject obj = null;
            IMetaObjectStub mos = null;
            int projectHandle = -1;
            Guid objectGuid = Guid.Empty;
            // Reads the parameter object by reflection; properties of the wrong type are skipped
            // and the default stays in place.
            foreach (PropertyInfo prop in oContext.GetType().GetProperties())
            {
                switch (prop.Name)
                {
                    case "Context":
                        // The cast works only while the parameter's Context values line up with
                        // this private enum, None being 0 and ProjectCompare 1.
                        context = (ObjectHiderContext)prop.GetValue(oContext);
                        break;
                    case "Object":
                        IObject objValue = prop.GetValue(oContext) as IObject;
                        if (objValue == null)
                        {
                            // Inside a switch, continue moves to the next property of the foreach
                            // loop.
                            continue;
                        }
                        obj = objValue;
                        break;
                    case "MetaObjectStub":
                        IMetaObjectStub mosValue = prop.GetValue(oContext) as IMetaObjectStub;
                        if (mosValue == null)
                        {
                            continue;
                        }
                        mos = mosValue;
                        break;
                    case "ProjectHandle":
                        {
                            object val = prop.GetValue(oContext);
                            if (!(val is int))
                            {
                                continue;
                            }
                            projectHandle = (int)val;
                            break;
                        }
                    case "ObjectGuid":
                        {
                            object val = prop.GetValue(oContext);
                            if (!(val is Guid))
                            {
                                continue;
                            }
                            objectGuid = (Guid)val;
                            break;
                        }

                    default:
                        System.Diagnostics.Debug.WriteLine("ShouldBeHiddenWithContext: unhandled property in parameter class: '" + prop.Name + "'");
                        break;
                }
            }
            // In project compare only the compare option counts; the general show option is not
            // checked on this path.
            if (context == ObjectHiderContext.ProjectCompare)
            {
                // we need to show the action in the project compare object tree (view)
                // if the respective option is enabled, so we handle it in ProjectCompare Context 
                if (OptionsHelper.ShowEmbeddedObjectsInProjectCompare)
                {
                    return false;
                }
                else
                {
                    // A context given as a loaded object is never hidden in project compare.
                    if (obj != null)
                    {
                        // object present 
                        return false;
                    }
                    else
                    {
                        // we want to keep showing the ST embedded in an action/transition
                        // if embedding is enabled
                        if (mos != null && IsHideableActionTransitionObject(mos))
                        {
                            return true;
                        }
                        else if (projectHandle >= 0 && objectGuid != Guid.Empty)
                        {
                            IMetaObjectStub mosFromGuid = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, objectGuid);
                            if (mosFromGuid != null)
                            {
                                if (IsHideableActionTransitionObject(mosFromGuid))
                                {
                                    return true;
                                }
                            }
                        }
                        // do NOT hide actions/transitions as they are the containers of
                        // their respective ST implementation
                    }
                }
            }
            else
            {
                // Outside project compare, the legacy overloads decide, so the ShowEmbeddedObjects
                // option applies.
                if (obj != null)
                {
                    return ShouldBeHidden(obj);
                }
                else
                {
                    // we want to keep showing the ST embedded in an action/transition
                    // if embedding is enabled
                    if (mos != null && IsHideableActionTransitionObject(mos))
                    {
                        return ShouldBeHidden(mos);
                    }
                    else if (projectHandle >= 0 && objectGuid != Guid.Empty)
                    {
                        IMetaObjectStub mosFromGuid = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, objectGuid);
                        if (mosFromGuid != null)
                        {
                            return ShouldBeHidden(projectHandle, objectGuid);
                        }
                    }
                    // do NOT hide actions/transitions as they are the containers of
                    // their respective ST implementation
                }
            }
            return false;
        }

        /// <summary>
        /// Same test as the stub overload, but without the option check, so callers apply their own
        /// option.
        /// </summary>
        private static bool IsHideableActionTransitionObject(IMetaObjectStub mos)
        {
            if (typeof(IActionObject).IsAssignableFrom(mos.ObjectType))
            {
                IActionObjectDuplicationModeProperty adProp = mos.GetProperty(Common.GUID_ACTION_DUPLICATION_MODE_PROPERTY) as IActionObjectDuplicationModeProperty;
                if (adProp != null)
                {
                    if (adProp.Deep)
                    {
                        return true;
                    }
                }
            }
            else if (typeof(ITransitionObject).IsAssignableFrom(mos.ObjectType))
            {
                ITransitionObjectDuplicationModeProperty tdProp = mos.GetProperty(Common.GUID_TRANSITION_DUPLICATION_MODE_PROPERTY) as ITransitionObjectDuplicationModeProperty;
                if (tdProp != null)
                {
                    if (tdProp.Deep)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // do not hide anything else
                return false;
            }
            return false;
        }
        #endregion
    }

    internal static class HiddenObjectAdornerHelper
    {
        /// <summary>
        /// This function is a bit of an overkill, but works.
        /// 
        /// In order not to introduce binary incompatibilities with the ElreVia.exe engine before V3.5.6.0, 
        /// all new functions were added to the already released interfaces with new names. 
        /// The interface IHiddenObjectAdorner already existed in versions before and got new function
        /// ShouldBeHiddenWithContext(object contextParameter).
        /// The original interface is there to stay for compatibility, 
        /// but plugin developers willing to use actions in SFC now have to implement their code with the new function.
        /// This function determines whether the given component adorner present is the original IHiddenObjectAdorner
        /// or the updated version IHiddenObjectAdorner2, so plugin developers can implement their code accordingly
        /// without being forced to update when it is not necessary.
        /// 
        /// WARNING: be careful when changing anything in IHiddenObjectAdorner.cs, as the interface is used in other assemblies!
        /// </summary>
        /// <returns></returns>
        internal static bool ExistsItfIHiddenObjectAdorner2()
        {
            // The search runs once per process; the result is cached in the static fields and
            // later calls return it directly.
            if (!s_bHaveSearchedForIHiddenObjectAdorner2)
            {
                s_bHaveSearchedForIHiddenObjectAdorner2 = true;
                // Looks the interface up by name in the core assembly, so this code also loads
                // against assemblies without it.
                foreach (TypeInfo tinfos in typeof(IHiddenObjectAdorner).Assembly.DefinedTypes)
                {
                    if (tinfos.FullName == "PELTELOR.ElreVia.Core.Objects.IHiddenObjectAdorner2")
                    {
                        s_bIHiddenObjectAdorner2Exists = true;
                        break;
                    }
                }
            }
            return s_bIHiddenObjectAdorner2Exists;
        }

        private static bool s_bIHiddenObjectAdorner2Exists = false;
        private static bool s_bHaveSearchedForIHiddenObjectAdorner2 = false;
    }
}
