/*
 * Describes a designer node for a single column control. It exposes a responsive-sizes property
 * and gets that property's default from a shared layout helper. It offers context-menu commands
 * that add grids or attribute sets from transactions, data providers or SDTs. It builds its layout
 * table and row/cell grid by handing the node itself to the same helper.
 */
using Jalnora.Common.Properties;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true,
            InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("Column", ControlType_Enum.Content, ControlVisibilityType_Enum.Visible, "Column_{InternalName}", false)]
    public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        /// <summary>
        /// Falls back to the base caption when the internal name is null or empty, so an unnamed
        /// column still shows a caption.
        /// </summary>
        public override string InternalCaption { get { return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; } }

        #region Properties

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get => GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            set => SetPropertyValue("ResponsiveSizes", value);
        }

        #endregion

        #region Property Get Default Value & IsVisible

        /// <summary>
        /// Only the "ResponsiveSizes" name gets a computed default, the helper's attributes-section
        /// default for this node; any other name leaves value null and returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ResponsiveSizes")
            {
                value = Helpers.SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Gets a list of commands that can be executed by this node. The result
        /// of this will be shown on the UDM node context menu.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Each enumeration creates new command instances, and the context menu gets them in
            // the order of these yields.
            yield return new Commands.CommandAddGridFromTransaction();
            yield return new Commands.CommandAddGridFromDataProvider();
            yield return new Commands.CommandAddGridFromSDT();
            yield return new Commands.CommandAddAttributesFromTransaction();
            yield return new Commands.CommandAddAttributesFromSDT();
            yield return new Commands.CommandAddAttributesFromDataProvider();
        }

        #endregion

        #region Public methods

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The control name is derived from the "Column" id, which matches the id declared in
            // the ControlDef attribute on this class.
            return Helpers.SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("Column"));
        }

        public string[][] GetRowsCells()
        {
            return Helpers.SDLayoutHelper.GetRowsCells(this);
        }

        public override int GetHelpPageId()
        {
            return 19990;
        }
        #endregion
    }
}
