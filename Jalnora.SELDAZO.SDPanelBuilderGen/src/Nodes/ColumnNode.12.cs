/*
 * Defines the designer node for one column. It gives its responsive sizes a default, offers
 * commands that add grids or attributes from a transaction, data provider or SDT, and passes
 * layout and row/cell output to SDLayoutHelper. For layout it also reads the grid scroll height
 * map from the form's root SDForm.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Column", ControlType_Enum.IsTypeNone, ControlVisibilityType_Enum.IsHidden, "Column_{InternalName}", false)]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		/// <summary>
		/// When InternalName is null or empty, the caption falls back to the base caption.
		/// </summary>
		public override string InternalCaption => string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			// Kept in the property bag under the key "ResponsiveSizes", the same name that
			// GetDefaultValue answers for.
			get => this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			set => this.SetPropertyValue("ResponsiveSizes", value);
		}

		/// <summary>
		/// Supplies a default only for "ResponsiveSizes", which SDLayoutHelper computes from this
		/// node through its attributes-section helper. For any other name it returns false and sets
		/// value to null.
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
		/// Yields a new set of six command instances each time it is enumerated, in this order.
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

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The id "Column" matches the ControlDef above, and no extra class is added. The whole
			// node goes to the helper, which builds the table for size s.
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("Column"), extraClass: null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}

		public string[][] GetRowsCells()
		{
			// Row and cell names come wholly from the helper, so they follow the same rules as
			// this node's layout.
			return SDLayoutHelper.GetRowsCells(this);
		}
		
		public override int GetHelpPageId()
		{
			return 19990;
		}
    }
}
