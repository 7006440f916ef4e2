/*
 * Designer node for one column inside a Columns control. Its default responsive sizes, layout
 * table and row/cell lists are all computed by SDLayoutHelper from this node itself. The layout
 * table also uses the grid scroll height map of the form's root SDForm. The node offers six
 * commands that add grids or attributes from transactions, data providers or SDTs.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Xml;

	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Common.Properties;
	using Artech.Udm.Framework;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CustomTypes;

	using LanviRa.Resources;

	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

	//--------------------------------------------------------

	[ControlDef("Column", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.grid, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NoVisible, "Column_{InternalName}", false)]
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName")]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		/// <summary>
		/// Uses InternalName when it has text, otherwise the base caption.
		/// </summary>
		public override string InternalCaption { get { return string.IsNullOrEmpty((string)this.InternalName) ? base.InternalCaption : this.InternalName; } }

		/// <summary>
		/// The default is recomputed when nodes are added or removed; GetDefaultValue derives it
		/// from this node.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Only "ResponsiveSizes" gets a default here; other names return false with a null value.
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
		/// An iterator, so the commands are created lazily, as new instances on each enumeration,
		/// in this fixed order.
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
			// Passes this node itself rather than a prebuilt list of rows. The root element must
			// be an SDForm, or the as-cast gives null and the call throws.
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(
				this.ResponsiveSizes,
				s,
				layoutRoot,
				this,
				this.GetControlNameFromId("Column"),
				null,
				(this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		public override int GetHelpPageId()
		{
			return ((int)19990);
		}
	}

	//--------------------------------------------------------
}
