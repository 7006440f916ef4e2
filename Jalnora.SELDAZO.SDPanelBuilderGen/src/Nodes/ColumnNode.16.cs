/*
 * Defines a single column node of the panel designer. It takes its ResponsiveSizes default from
 * SDLayoutHelper's attributes-section rule. It offers six commands that add grids or attribute
 * sets from a transaction, a data provider or an SDT. It hands both its layout table for a given
 * size and its grid of row and cell names to SDLayoutHelper, reading the grid scroll height map
 * from the form's root element.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties.Tools;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ResourceFiles;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Options;
using Jalnora.SELDAZO.ObjectDesigner.UI.Explorer;
using Artech.Common.Framework.ErrorList;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Consts;
using System.Xml;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands.Base;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Column", ControlType_Enum.Custom, ControlVisibilityType_Enum.Auto, "Column_{InternalName}", false)]
    [NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        /// <summary>
        /// Uses the internal name when one is set; a null or empty name falls back to the base
        /// caption.
        /// </summary>
        public override string InternalCaption { get { return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; } }

        #region Properties

        /// <summary>
        /// The resolver attribute re-resolves this default through GetDefaultValue below when a
        /// node is added or removed.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #region Default Values

        /// <summary>
        /// Answers only for ResponsiveSizes, returning true with the helper's attributes-section
        /// default; any other property name returns false and leaves value null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

                default:
                    return false;
            }

            return true;
        }

        #endregion

        #region Commands

        /// <summary>
        /// An iterator, so each enumeration creates fresh command instances, always yielded in this
        /// fixed order: the three grid commands first, then the three attribute commands.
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

        #region Layout
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The root element must be an SDForm, since the as-cast yields null otherwise and the
            // GetGridScrollHeightMap call then throws NullReferenceException.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this as BaseDesignerNode, this.GetControlNameFromId("Column"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            // The helper derives the grid of names from this node itself, so it reflects the
            // node's current state at each call.
            string[][] rowsCells = SDLayoutHelper.GetRowsCells(this);
			return rowsCells;
        }

		#endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19990;
        }
    }
}
