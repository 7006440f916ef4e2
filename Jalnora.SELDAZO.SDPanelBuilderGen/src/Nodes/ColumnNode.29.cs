/*
 * Models a column as a designer node with a responsive-sizes property and a caption that falls
 * back to the base caption when the node has no internal name. The default for ResponsiveSizes
 * comes from SDLayoutHelper, computed for this node. GetLayout and GetRowsCells pass their work to
 * SDLayoutHelper together with this node. GetCommands offers six commands for adding grids or
 * attributes.
 */
using Artech.Common.Errors;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Column", ControlType_Enum.Composite, ControlVisibilityType_Enum.AlwaysHidden, "Column_{InternalName}")]
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]

	public class ColumnNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode,
		Jalnora.SELDAZO.ObjectDesigner.Interop.ISDLayoutGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
				Jalnora.SELDAZO.ObjectDesigner.Interop.IGetRowsCells, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands
	{

		public override string InternalCaption
		{
			get
			{
				// A null or empty InternalName shows the base caption. Otherwise the name the user
				// typed is shown.
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

        /// <summary>
        /// The value lives in the node's property bag under the key "ResponsiveSizes". That key
        /// must match the string tested in GetDefaultValue, or the default is never supplied.
        /// </summary>
        [NodePropertyDefinition]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }


        /// <summary>
        /// Only "ResponsiveSizes" gets a default here. Any other name returns false with a null
        /// value.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Because this is an iterator, each enumeration creates new command instances. They come
        /// in a fixed order: grids first, then attributes.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // The control name comes from the "Column" id given in the class's ControlDef
            // attribute, so the table is named after this column's control.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("Column"), null);
        }
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

		public override int GetHelpPageId()
		{
			// A fixed help page id for this node type.
			return 19990;
		}
	}
}
