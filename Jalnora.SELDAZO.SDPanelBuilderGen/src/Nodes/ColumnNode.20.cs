/*
 * Defines a designer node for a layout column that passes its layout and cell-grid generation to
 * SDLayoutHelper, giving it the node itself and its ResponsiveSizes value. ResponsiveSizes is kept
 * in the node's property bag, and when it has no value GetDefaultValue computes a default from the
 * node through the helper. The node also offers six add commands, which add grids or attribute
 * sets taken from a transaction, a data provider or an SDT.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using System.Xml;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Column
    /// </summary>
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("Column", ControlType_Enum.Layout, ControlVisibilityType_Enum.VisibleInExecution, "Column_{InternalName}", false)]
    public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty, so an unnamed
			// column still shows a caption.
			get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
		}
        /// <summary>
        /// ResponsiveSizes
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The condition is a plain name check, so only "ResponsiveSizes" gets a default; every
            // other property returns false with value null.
            if (propertyName == "ResponsiveSizes" && true || false)
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }
            value = null;
            return false;
        }

		/// <summary>
		/// GetCommands
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
            // The sequence is lazy, so new command objects are created on each enumeration: the
            // three grid commands first, then the three attribute commands.
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();

            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
		}

		
		#region ISDLayoutGenerator Members

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The control name is built from the "Column" id, which matches the ControlDef id, and
            // the final argument is passed as null.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("Column"), null);
        }
        #endregion

        #region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
            // The cells come entirely from the helper, which receives this node.
            return SDLayoutHelper.GetRowsCells(this);
        }
        #endregion

        #region Help
        public override int GetHelpPageId()
        {
            return 19990;
        }

        #endregion
    }
    
}
