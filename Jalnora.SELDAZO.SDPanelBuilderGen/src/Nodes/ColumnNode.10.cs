/*
 * Defines a designer node for a single column in a panel layout. Its ResponsiveSizes default is
 * computed from the node itself, and it offers six commands that add grids or attributes from a
 * transaction, data provider or SDT. It turns itself into layout markup and into a rows/cells grid
 * by delegating to SDLayoutHelper. GetDefaultValue supplies the ResponsiveSizes default that the
 * resolver attribute asks for, and GetLayout reads that property back when producing output.
 */
using System;
using System.Collections.Generic;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using LanviRa.Types;
using Jalnora.SELDAZO.Common.UDM.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Extensibility;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.UserControls;
using System.Xml;
using Artech.Common.Helpers.Strings;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UI.TypeEditors;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.CustomProperties;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Column", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, "Column_{InternalName}", false)]
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "ControlName",
        CaptionProperties = "InternalName")]
    public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        /// <summary>
        /// Shows the user-given name when one is set; a null or empty InternalName falls back to
        /// the base caption.
        /// </summary>
        public override string InternalCaption
        {
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Answers only for the exact, case-sensitive name "ResponsiveSizes"; every other property
        /// gets null and false, which tells the caller no default was supplied here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (string.Equals(propertyName, "ResponsiveSizes"))
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// An iterator: each enumeration creates fresh instances of all six commands, yielded in
        /// this order.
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
        /// <summary>
        /// Requires the designer part's root element to be an SDForm; otherwise the as-cast yields
        /// null and reading its grid scroll height map throws a NullReferenceException.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes,s,layoutRoot,this,
                this.GetControlNameFromId("Column"),null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
