/*
 * Describes a single column of a panel layout for the designer. Its caption falls back to the base
 * caption when no internal name is set. The ResponsiveSizes property's default value is computed
 * by SDLayoutHelper when the node is added or removed. GetLayout and GetRowsCells both hand the
 * node itself to SDLayoutHelper to build the table and its rows and cells.
 */
using System.Collections.Generic;
using System.Xml;
using Artech.Common.Properties;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDPanel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Column", ControlType_Enum.Panel, ControlVisibilityType_Enum.Form, "Column_{InternalName}", false)]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		public override int GetHelpPageId() { return 19990; }

		public override string InternalCaption
		{
			get
			{
				// An empty or null InternalName falls back to the base caption, so a nameless
				// column still shows some caption.
				if (string.IsNullOrEmpty((string)InternalName)) return base.InternalCaption;
				else return (string)InternalName;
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
		/// Only "ResponsiveSizes" has a computed default. For any other name it returns false with
		/// a null value, which leaves the default to other resolvers.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if ("ResponsiveSizes" == propertyName)
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return true;
			}
			else
			{
				value = null;
				return false;
			}
		}

		/// <summary>
		/// Commands are yielded lazily in a fixed order: the three grid commands first, then the
		/// three attribute commands.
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
			// The control name is built from the "Column" id. The grid scroll-height map comes
			// from the designer's root element, read as an SDForm.
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("Column"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}

		public string[][] GetRowsCells()
		{
			// Rows and cells come from the helper's scan of this column's children, not from a
			// local structure.
			return SDLayoutHelper.GetRowsCells(this);
		}
	}
}
