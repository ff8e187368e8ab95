/*
 * Defines the six drag-and-drop entries that the SFC editor offers in the toolbox. These are
 * steps, transitions, actions, macros, jumps and branches. The abstract base fixes what all
 * entries share: the SFC category, one icon for both sizes, always enabled, and equality by name.
 * Each subclass supplies a localized name and description from string resources, a small icon
 * file, Draggable true and a KindOfToolBoxItem tag.
 */
namespace PELTELOR.ElreVia.SFCEditor
{
    using System;
    using System.Drawing;

    using PELTELOR.ElreVia;
    using PELTELOR.ElreVia.ToolBox;

    internal abstract class AbstractSFCToolBoxItem : IToolBoxItem
    {
        public IToolBoxCategory Category
        {
            // Every SFC item reports the same shared category instance.
            get { return SFCToolBoxCategory.Singleton; }
        }

        public abstract string Name { get; }

        public abstract string Description { get; }

        /// <summary>
        /// No separate large image exists, so the large icon is the small one.
        /// </summary>
        public Icon LargeIcon
        {
            get { return SmallIcon; }
        }

        public abstract Icon SmallIcon { get; }

        public abstract bool Draggable { get; }

        public bool Enabled
        {
            get { return true; }
        }

        /// <summary>
        /// Two SFC items are equal when their localized names match, whatever their concrete types.
        /// Any object that is not an SFC item compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            AbstractSFCToolBoxItem item = obj as AbstractSFCToolBoxItem;
            if (item == null)
            {
                return false;
            }
            return item.Name == Name;
        }

        /// <summary>
        /// Hashes the same Name that Equals compares, so items that are equal hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        /// <summary>
        /// Tags each item with the element kind it stands for. It is internal, so only this
        /// assembly reads it.
        /// </summary>
        internal abstract KindOfToolBoxItem KindOf { get; }
    }

    /// <summary>
    /// Step entry. Its text comes from the SFCStepToolBoxItem resource keys, and its icon is
    /// InsertStepSmall.ico.
    /// </summary>
    internal class SFCStepToolBoxItem : AbstractSFCToolBoxItem
    {
        public override string Name
        {
            get { return Strings.GetString("SFCStepToolBoxItem_Name"); }
        }

        public override string Description
        {
            get { return Strings.GetString("SFCStepToolBoxItem_Description"); }
        }

        public override Icon SmallIcon
        {
            get { return Strings.GetIcon("InsertStepSmall.ico"); }
        }

        public override bool Draggable
        {
            get { return true; }
        }

        internal override KindOfToolBoxItem KindOf
        {
            get { return KindOfToolBoxItem.Step; }
        }
    }

    internal class SFCTransitionToolBoxItem : AbstractSFCToolBoxItem
    {
        public override string Name
        {
            get { return Strings.GetString("SFCTransitionToolBoxItem_Name"); }
        }

        public override string Description
        {
            get { return Strings.GetString("SFCTransitionToolBoxItem_Description"); }
        }

        public override Icon SmallIcon
        {
            get { return Strings.GetIcon("InsertTransSmall.ico"); }
        }

        public override bool Draggable
        {
            get { return true; }
        }

        internal override KindOfToolBoxItem KindOf
        {
            get { return KindOfToolBoxItem.Transition; }
        }
    }

    internal class SFCActionToolBoxItem : AbstractSFCToolBoxItem
    {
        public override string Name
        {
            get { return Strings.GetString("SFCActionToolBoxItem_Name"); }
        }

        public override string Description
        {
            get { return Strings.GetString("SFCActionToolBoxItem_Description"); }
        }

        public override Icon SmallIcon
        {
            get { return Strings.GetIcon("InsertActionSmall.ico"); }
        }

        public override bool Draggable
        {
            get { return true; }
        }

        internal override KindOfToolBoxItem KindOf
        {
            get { return KindOfToolBoxItem.Action; }
        }
    }

    internal class SFCMacroToolBoxItem : AbstractSFCToolBoxItem
    {
        public override string Name
        {
            get { return Strings.GetString("SFCMacroToolBoxItem_Name"); }
        }

        public override string Description
        {
            get { return Strings.GetString("SFCMacroToolBoxItem_Description"); }
        }

        public override Icon SmallIcon
        {
            get { return Strings.GetIcon("InsertMacroSmall.ico"); }
        }

        public override bool Draggable
        {
            get { return true; }
        }

        internal override KindOfToolBoxItem KindOf
        {
            get { return KindOfToolBoxItem.Macro; }
        }
    }

    internal class SFCJumpToolBoxItem : AbstractSFCToolBoxItem
    {
        public override string Name
        {
            get { return Strings.GetString("SFCJumpToolBoxItem_Name"); }
        }

        public override string Description
        {
            get { return Strings.GetString("SFCJumpToolBoxItem_Description"); }
        }

        public override Icon SmallIcon
        {
            get { return Strings.GetIcon("InsertJumpSmall.ico"); }
        }

        public override bool Draggable
        {
            get { return true; }
        }

        internal override KindOfToolBoxItem KindOf
        {
            get { return KindOfToolBoxItem.Jump; }
        }

    }

    /// <summary>
    /// Branch entry. Its icon is the divergence image, InsertDivergenceSmall.ico.
    /// </summary>
    internal class SFCBranchToolBoxItem : AbstractSFCToolBoxItem
    {
        public override string Name
        {
            get { return Strings.GetString("SFCBranchToolBoxItem_Name"); }
        }

        public override string Description
        {
            get { return Strings.GetString("SFCBranchToolBoxItem_Description"); }
        }

        public override Icon SmallIcon
        {
            get { return Strings.GetIcon("InsertDivergenceSmall.ico"); }
        }

        public override bool Draggable
        {
            get { return true; }
        }

        internal override KindOfToolBoxItem KindOf
        {
            get { return KindOfToolBoxItem.Branch; }
        }
    }
}
