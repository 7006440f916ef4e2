/*
 * Decides which designer properties of an attribute node are shown, and builds the property
 * dictionaries passed on for an attribute placed in a form section or in a grid column. Visibility
 * depends on the node's Visible flag, whether its parent is a GridColumnsNode, the owning grid's
 * settings, the web form generator, and the database type of the KB attribute resolved through the
 * model. Both dictionary builders follow the same steps: format index, control info, tooltip, alt
 * text, sizes only when not auto-resized, and blob display only for BLOB attributes. The grid
 * builder uses column keys such as ColWidth and ColAutoResize and adds the ReturnOnClick entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Util.Conversions;
using Artech.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.GenerationInfoModel;
using Jalnora.SELDAZO.Common.GenexusCommon;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebCommandHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebLayoutHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Symbols;
using LanviRa.Resources;
using SELDAZO.Packages.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef gives a name template containing an {InternalName}
	// placeholder for a control or variable tied to this node.
	[ControlDef("Label", ControlType_Enum.Read, ControlVisibilityType_Enum.KeepVisibleTag, "TextBlock_var_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Read, ControlVisibilityType_Enum.KeepVisibleTag, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Read, ControlVisibilityType_Enum.KeepVisibleTag, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Read, ControlVisibilityType_Enum.KeepVisibleTag, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Read, ControlVisibilityType_Enum.KeepVisibleTag, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Read, ControlVisibilityType_Enum.KeepVisibleTag, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Read, ControlVisibilityType_Enum.KeepVisibleTag, "{InternalName}_var_LeftText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Read, ControlVisibilityType_Enum.KeepVisibleTag, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Read, ControlVisibilityType_Enum.KeepVisibleTag, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.KeepVisibleTag, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.KeepVisibleTag, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.KeepVisibleTag, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.KeepVisibleTag, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.KeepVisibleTag, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn, INodeIsVisibleProperty, INodeGetDefaultValue
	{
		#region Public methods

		/// <summary>
		/// Unknown property names throw WebPanelDesignerException instead of defaulting, so every
		/// property this is asked about needs its own case.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LeftText":
				case "RightText":
					// This checks the exact type, so a subclass of GridColumnsNode counts as
					// outside a grid here, while the cases using "is" below count it as inside.
					return Visible && Parent.GetType() != typeof(GridColumnsNode);
				case "LeftTextTheme":
					// The text is read from the property bag, so the theme shows as soon as the
					// edited LeftText is non-empty.
					return Visible &&
						!String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) &&
						Parent.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					return Visible &&
						!String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) &&
						Parent.GetType() != typeof(GridColumnsNode);
				case "DescriptionTheme":
					return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) &&
						Parent.GetType() != typeof(GridColumnsNode);
				// Explicit sizes only show when AutoResize is off, which matches the builders
				// below, where sizes are written only in that case.
				case "Height":
				case "Width":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				// This reads Visible from the property bag, not from the node's own Visible
				// property used in the other cases.
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "ContextualHelpValue":
					return Visible;
				case "AlternateText":
					// Alternate text only applies when the referenced attribute resolves to a
					// BITMAP attribute.
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), (KBModel)Instance.Model);
				case "Display":
					// A null Attribute reference or an object that is not an attribute gives
					// false, hiding Display.
					Jalnora.Genexus.Common.Objects.Attribute displayAttribute = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
					return displayAttribute != null && displayAttribute.Type == Jalnora.Genexus.Common.eDBType.BLOB;
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					// Responsive column flags only show for grid columns when the form uses the
					// Abstract generator.
					return
						(Parent is GridColumnsNode) &&
						(Instance.WebForm as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
				case "ConditionalCellClasses":
					return Parent is GridColumnsNode;
				case "AllowRuntimeColumnSelection":
					// The grandparent is taken to be the GridNode that owns the column list.
					return
						(Parent is GridColumnsNode) &&
						(Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				case "SelectedByDefault":
					// Both the grid and this column must allow runtime selection before a default
					// selection can be chosen.
					return
						(Parent is GridColumnsNode) &&
						(Parent.Parent as GridNode).AllowRuntimeColumnSelection &&
						AllowRuntimeColumnSelection;
				case "UseInExport":
					// Export only shows when the grid has at least one Excel report.
					return
						(Parent is GridColumnsNode) &&
						(Parent.Parent as GridNode).Reports.GetReports(ReportTypes.Excel).Any();
				case "IncludeAggregation":
					// Aggregation only shows for grid columns bound to NUMERIC attributes.
					if (!(Parent is GridColumnsNode))
						return false;
					Jalnora.Genexus.Common.Objects.Attribute aggregationAttribute = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
					return aggregationAttribute != null && aggregationAttribute.Type == Jalnora.Genexus.Common.eDBType.NUMERIC;
				default:
					throw new WebPanelDesignerException(
						String.Format(Messages.PropertyNotControlled, propertyName, Name));
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Returns false for a null reference or for an object that is not an attribute, and true
		/// only for BITMAP types.
		/// </summary>
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if (kbObjectReference == null)
				return false;

			Jalnora.Genexus.Common.Objects.Attribute attribute = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute == null)
				return false;

			return attribute.Type == Jalnora.Genexus.Common.eDBType.BITMAP;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Parts are joined with no separator: Name "Qty", null DescriptionTheme and Description
		/// "Amount" give "TextBlock_att_QtyAmount".
		/// </summary>
		public string GenerateWebDescription => $"TextBlock_att_{Name}" + (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty) + Description;

		#endregion


		#region Private methods

		/// <summary>
		/// Builds the generation properties for an attribute placed outside a grid, using
		/// Gx-prefixed size and format keys.
		/// </summary>
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			
			Dictionary<string, object> properties = new Dictionary<string, object>();
			// The format is stored as its position in Enum.GetValues order, not its numeric value:
			// if Format is the third value returned, GxFormat is 2; a value not found gives -1.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));
			ControlInfoNode controlInfo = SelectSingleElement("ControlInfo") as ControlInfoNode;
			// Control info settings go into the same dictionary, together with the node's theme
			// name.
			if (controlInfo != null)
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, this.Theme.ToString());
			// Dictionary.Add throws if the key already exists, so any key written earlier,
			// including by the control info helper, must not be added again.
			properties.Add("AutoResize", this.AutoResize);
			// Quotes in the tooltip pass through ParseQuotesInText before being stored as the
			// title.
			if (!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			if (!String.IsNullOrEmpty(AlternateText))
				properties.Add("alt", AlternateText);
			// Empty width or height strings are left out, so only explicitly set sizes are
			// written.
			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
					properties.Add("GxWidth", this.Width);
				if (!String.IsNullOrEmpty(this.Height))
					properties.Add("GxHeight", this.Height);
			}

			// The display mode is only written when the attribute resolves to a BLOB, matching
			// when Display is shown in the designer.
			Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute != null && attribute.Type == Jalnora.Genexus.Common.eDBType.BLOB)
				properties.Add("PROP_BLOB_DISPLAY", this.Display);
			return properties;
		}

		/// <summary>
		/// Builds the generation properties for an attribute used as a grid column, using
		/// Col-prefixed keys where the section builder uses Gx-prefixed ones.
		/// </summary>
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("ReturnOnClick", this.ReturnOnClick);
			// A column that returns on click is also marked read-only.
			if (this.ReturnOnClick)
			{
				properties.Add("ColReadOnly", true);
			}
			ControlInfoNode controlInfo = SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, this.Theme.ToString());
			// Auto-resize is stored under ColAutoResize here, unlike the AutoResize key in the
			// section builder.
			properties.Add("ColAutoResize", this.AutoResize);
			if (!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			if (!String.IsNullOrEmpty(AlternateText))
				properties.Add("alt", AlternateText);
			if (!this.AutoResize)
			{
				// Width goes under ColWidth but height under the plain Height key.
				if (!String.IsNullOrEmpty(this.Width))
					properties.Add("ColWidth", this.Width);
				if (!String.IsNullOrEmpty(this.Height))
					properties.Add("Height", this.Height);
			}
			// The format index is added after the size keys here but first in the section builder,
			// using the same Enum.GetValues position.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));
            Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
            // As in the section builder, blob display is written only for BLOB attributes.
            if (attribute != null && attribute.Type == Jalnora.Genexus.Common.eDBType.BLOB)
                properties.Add("PROP_BLOB_DISPLAY", this.Display);
            return properties;
		}

		#endregion
	}
}
