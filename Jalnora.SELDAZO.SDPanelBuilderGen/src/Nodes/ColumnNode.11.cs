/*
 * A designer node for one responsive column. Its caption falls back to the base caption when it
 * has no internal name, and its ResponsiveSizes value sits in the node's property bag, with a
 * default supplied through GetDefaultValue. Layout output and the row/cell grid are both built by
 * SDLayoutHelper from this node. GetLayout relies on the designer root element being an SDForm,
 * because it reads that form's grid scroll height map.
 */
using System.Collections.Generic;
using System.Xml;
using LanviRa.Resources;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Packages.Patterns.Nodes.Contract;
using Jalnora.SELDAZO.ObjectDesigner.GridHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(global::LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName")]
	[ControlDef("Column", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Transient, "Column_{InternalName}", false)]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// An empty or null InternalName falls back to the inherited caption, so an unnamed
				// column still shows a label.
				return string.IsNullOrEmpty(base.InternalName) ? base.InternalCaption : base.InternalName;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { base.SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Only "ResponsiveSizes" gets a default, computed by SDLayoutHelper from this node. Any
		/// other name returns false with a null value.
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
      /// An iterator, so each enumeration creates new command instances. The order here is the
      /// order in which the six add-grid and add-attributes commands are yielded.
      /// </summary>
      public IEnumerable<IBaseDesignerNodeCommand> GetCommands() {
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			// The control name comes from the "Column" id. The null is passed in the slot the
			// Columns node also leaves null.
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("Column"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		/// <summary>
		/// A fixed help page number for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19990;
		}
	}
}
