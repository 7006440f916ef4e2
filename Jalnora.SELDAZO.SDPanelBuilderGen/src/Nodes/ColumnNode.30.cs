/*
 * Defines a designer node for a single column. Its layout and its row and cell structure are built
 * by passing the node itself to SDLayoutHelper, and it offers six add commands for grids and
 * attributes. ResponsiveSizes is read from and written to the node's property bag under the key
 * "ResponsiveSizes". When no value is stored, GetDefaultValue supplies one from the helper. The
 * caption falls back to the base caption while InternalName is null or empty.
 */
using System.Collections.Generic;
using Jalnora.Common.Drawing;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Enums;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Patterns.Interop;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("Column", ControlType_Enum.NOCODE, ControlVisibilityType_Enum.PREVIEW_AS_FORM, "Column_{InternalName}", false)]
    public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        #region Properties

        /// <summary>
        /// Shows InternalName as the caption once it is set; a null or empty name yields
        /// base.InternalCaption instead.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        /// <summary>
        /// The property-bag key "ResponsiveSizes" must match the case label in GetDefaultValue,
        /// otherwise the helper-computed default is never supplied for this property.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Only "ResponsiveSizes" gets a default, computed by the helper from this node; any other
        /// name sets value to null and returns false, signalling that no default comes from here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    return true;
                default:
                    value = null;
                    return false;
            }
        }

        #endregion

        #region IGetCommands Members

        /// <summary>
        /// An iterator, so fresh command objects are created lazily on each enumeration, always in
        /// this fixed order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        #endregion

        #region ISDLayoutGenerator Members

        /// <summary>
        /// The control name handed to the helper is built from the same "Column" id that appears in
        /// the ControlDef attribute above.
        /// </summary>
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("Column"));
        }

        #endregion

        #region IGetRowsCells Members

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        #endregion

        #region Public methods

        public override int GetHelpPageId()
        {
            return 19990;
        }

        #endregion
    }
}
