/*
 * Defines the designer node for a single column panel. The node is shown by its internal name, and
 * its responsive sizes default to a value from a helper. Its commands add grids and attribute
 * groups from transactions, data providers and SDTs. Layout and row/cell generation are both
 * handed to SDLayoutHelper, with this node as the source.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Xml;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Column", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibleSwitchableParm, "Column_{InternalName}")]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells ,IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when no internal name is set, so an unnamed
				// column still shows a label.
				return (!string.IsNullOrEmpty(this.InternalName)) ? this.InternalName : base.InternalCaption;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}

		/// <summary>
		/// Only ResponsiveSizes gets a default here, taken from the helper's attributes-section
		/// rule for this node. For any other property the out value is null, and false tells the
		/// caller that no default was supplied.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;

			}
			value = null;
			return false;
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}


        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The control name is built from the "Column" id, which matches the ControlDef above.
            // The current ResponsiveSizes and the requested layout size choose the table that the
            // helper produces.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("Column"), null);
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
