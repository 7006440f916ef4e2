/*
 * Defines a layout-designer node that represents one column: it exposes responsive sizes, six
 * lazily yielded commands that add grids or attributes, and its layout and row/cell data, all
 * produced by SDLayoutHelper. The ResponsiveSizes property is stored in the node's property bag,
 * and its default is resolved through GetDefaultValue when the node is added or removed.
 */
using System.Collections.Generic;
using System.Xml;

using Artech.Architecture.Common.Types;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Column", ControlType_Enum.SDMultiPurposeControl, ControlVisibilityType_Enum.Code, "Column_{InternalName}", false)]
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		#region Public Methods

		public override string InternalCaption
		{
			get 
			{
				// An empty or null InternalName falls back to the base caption, so the node never
				// shows a blank caption.
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}


		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Only ResponsiveSizes gets a computed default; every other property name returns
				// false with a null value, leaving the default to other resolvers.
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return true;
				default:
					value = null;
					return false;
			}
		}
		/// <summary>
		/// The iterator builds each command only when it is enumerated, and it yields a new set of
		/// instances on every enumeration.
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
			// The root element is cast with "as SDForm" so it can supply the grid scroll height
			// map; the control name comes from the "Column" id declared in ControlDef.
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("Column"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}


		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		public override int GetHelpPageId()
		{
			return 19990;
		}
		#endregion
	}
}
