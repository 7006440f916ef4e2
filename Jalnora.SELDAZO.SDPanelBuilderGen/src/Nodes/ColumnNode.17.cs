/*
 * Models one column in the panel designer. It builds that column's layout table for each layout
 * size and returns its rows and cells, both through SDLayoutHelper. It also offers a fixed set of
 * add-grid and add-attributes commands and supplies a computed default for ResponsiveSizes.
 * GetLayout needs the form part's root element to be an SDForm, because that is where the grid
 * scroll height map comes from.
 */
using System.Collections.Generic;
using System.Xml;

using LanviRa.Utils;
using LanviRa.Resources;

using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Column", ControlType_Enum.DESIGN_TIME, ControlVisibilityType_Enum.HIDDEN_PROPERTY_ON_LAYOUT, "Column_{InternalName}")]
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// Uses the base caption while InternalName is null or empty; otherwise the caption
				// is the InternalName itself.
				return (string.IsNullOrEmpty(InternalName)) ? base.InternalCaption :
								InternalName;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Only "ResponsiveSizes" gets a default; any other property name gets a null value and a
		/// false return.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				// The default is worked out from this node's own position and contents by the
				// attributes-section helper, not from a constant.
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// An iterator, so each enumeration creates six new command instances, always in this
		/// order: the three grid commands first, then the three attributes commands.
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

		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// Casts the root element with "as", so a root that is not an SDForm gives null and the
			// GetGridScrollHeightMap call fails; the control name comes from the "Column" id.
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("Column"),
				null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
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
