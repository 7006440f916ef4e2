/*
 * Decides which designer properties an attribute node shows and builds its web-form markup. Almost
 * every choice depends on whether the parent Node is a GridColumnsNode. A grid column gets
 * column-only properties such as runtime selection, aggregation, export and responsive visibility,
 * and its markup comes from WebForm.GridAttribute fed by GetPropertiesForGridAttribute. Any other
 * parent gets optional left and right text around WebForm.Attribute, fed by
 * GetPropertiesForAttributesSectionAttribute. Several decisions resolve the referenced attribute
 * through GetKBObject(this.Model) and test its database type. The abstract form path passes the
 * same grid or non-grid choice to the responsive generators.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.ComponentModel;
using System.Collections.Generic;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Types.Grid;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control and variable name template below embeds the {InternalName} placeholder, and
	// NodeDefinition marks InternalName as read-only.
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleReadOnly, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleReadOnly, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleReadOnly, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleReadOnly, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleReadOnly, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleReadOnly, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleReadOnly, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleReadOnly, "{InternalName}_var_LeftText", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.ReadWrite, "IsVisible_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.ReadWrite, "Aggregation_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleReadOnly, "TextBlock_var_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ReadWrite, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ReadWrite, "S_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[VariableDef("GridKey", VariableVisibilityType_Enum.ReadWrite, "GridKey_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Overrides

		// Any property name without a case here throws WebPanelDesignerException carrying that
		// name and InternalName. A property that needs visibility handling must therefore be added
		// to this switch. Note that some cases test the exact type with GetType() while others use
		// "is", which also matches types derived from GridColumnsNode.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LeftText":
					return Visible && this.Node.GetType() != typeof(GridColumnsNode);
				case "RightText":
					return Visible && this.Node.GetType() != typeof(GridColumnsNode);
				case "Display":
					// A null reference, or an object that is not an Attribute, hides Display. It
					// is visible only for a BLOB attribute, matching the PROP_BLOB_DISPLAY entry
					// in both property builders.
					Attribute attribute = this.Attribute?.GetKBObject(this.Model) as Attribute;
					return attribute != null && attribute.Type == eDBType.BLOB;
				case "ConditionalCellClasses":
					return (this.Node is GridColumnsNode);
				case "DescriptionTheme":
					// This reads the pending Description from the property bag rather than the
					// node's own property, so the theme appears as soon as a description is typed.
					return !(propertyBag.GetPropertyValue<string>("Description").IsNullOrEmpty()) && this.Node.GetType() != typeof(GridColumnsNode);
				case "ContextualHelpValue":
					return Visible;
				case "RightTextTheme":
					return Visible && !propertyBag.GetPropertyValue<string>("RightText").IsNullOrEmpty() && this.Node.GetType() != typeof(GridColumnsNode);
				case "LeftTextTheme":
					return Visible && !propertyBag.GetPropertyValue<string>("LeftText").IsNullOrEmpty() && this.Node.GetType() != typeof(GridColumnsNode);
				case "AllowRuntimeColumnSelection":
					return this.Node is GridColumnsNode;
				case "IncludeAggregation":
					// Aggregation is offered only for a grid column whose attribute resolves to a
					// NUMERIC type. An unresolved attribute fails the pattern match and returns
					// false.
					return this.Node is GridColumnsNode && this.Attribute?.GetKBObject(this.Model) is Attribute aggregatedAttribute && aggregatedAttribute.Type == eDBType.NUMERIC;
				case "Width":
				case "Height":
					// Sizes are hidden while AutoResize is on, which mirrors the property
					// builders: they emit width and height only when AutoResize is false.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					// For example, a grid column whose nearest GridNode ancestor has TableType
					// Responsive shows all four ShowIn properties. With no GridNode ancestor, or
					// any other table type, all four are hidden.
					return this.Node is GridColumnsNode && this.Node.GetAncestor<GridNode>() is GridNode gridNode && gridNode.TableType == GridTableType_Enum.Responsive;
				case "UseInExport":
					return this.Node is GridColumnsNode;
				case "SelectedByDefault":
					// This uses the node's current AllowRuntimeColumnSelection value, not the
					// value in the property bag.
					return (this.Node is GridColumnsNode && this.Node.GetAncestor<GridNode>() is GridNode && AllowRuntimeColumnSelection);
				case "Tooltip":
					// Tooltip follows the bag's "Visible" value, while ContextualHelpValue uses
					// the node's own Visible property.
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "AlternateText":
					// The lowercase "attribute" key is read from the bag here, not the node's
					// Attribute property.
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.Model);
				default:
					throw new WebPanelDesignerException(string.Format(AttributeNode.PROPERTYGETTERNOTIMPLEMENTED_EXCEPTION_MESSAGE, propertyName, InternalName));
			}
		}

		// Returns false when the reference is null or does not resolve to an Attribute, and true
		// only for the IMAGE type.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			Attribute attribute = (kbObjectReference?.GetKBObject(model)) as Attribute;

			if (attribute == null)
				return false;

			return attribute.Type == eDBType.IMAGE;
		}

		// Concatenates the selector-based TextBlock id, the theme text (empty when no theme is
		// set) and the description into one string.
		public string GenerateWebDescription => "TextBlock_att_{0}".Format(this.UniqueIdToCssSelector()) + (DescriptionTheme?.ToString() ?? string.Empty) + Description;
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			// GxFormat stores Format's position in the Enum.GetValues array, which .NET orders by
			// underlying value. A Format that is not a defined member yields -1.
			Dictionary<string, object> dic = new Dictionary<string, object>();

			// GxFormat Width
			dic.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			// Later keys are added with Dictionary.Add, which throws on a duplicate. Whatever
			// ControlInfo writes must therefore not use AutoResize, title, alt, GxWidth, GxHeight
			// or PROP_BLOB_DISPLAY.
			if (SelectSingleElement("ControlInfo") is ControlInfoNode ctrlInfoNode)
				ctrlInfoNode.GetControlInfoProperties(dic);

			dic.Add("AutoResize", AutoResize);

			// The tooltip is passed through ParseQuotesInText before becoming the title entry,
			// while alternate text is added unchanged.
			if (!string.IsNullOrEmpty(Tooltip))
				dic.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!String.IsNullOrEmpty(AlternateText))
				dic.Add("alt", AlternateText);

			// An empty Width or Height is skipped individually, so one size can be emitted without
			// the other.
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					dic.Add("GxWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					dic.Add("GxHeight", Height);
			}

			Attribute attribute = Attribute?.GetKBObject(this.Model) as Attribute;
			// When the attribute is unresolved, the null-conditional comparison is false and no
			// BLOB entry is added.
			if (attribute?.Type == eDBType.BLOB)
				dic.Add("PROP_BLOB_DISPLAY", Display);

			return dic;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			// This grid variant uses column keys ColAutoResize and ColWidth but a plain Height
			// key. It adds GxFormat after ControlInfo, so ControlInfo must not write GxFormat
			// either.
			Dictionary<string, object> dic = new Dictionary<string, object>();

			// ReturnOnClick - This line should be first, because gene as a return on click
			// row selection attribute wont set the read only to false.
			dic.Add("ReturnOnClick", ReturnOnClick);
			// When ReturnOnClick is true, ColReadOnly is also set to true.
			if (ReturnOnClick)
				dic.Add("ColReadOnly", true);

			if (SelectSingleElement("ControlInfo") is ControlInfoNode ctrlInfoNode)
				ctrlInfoNode.GetControlInfoProperties(dic);

			// Add AutoResize
			dic.Add("ColAutoResize", AutoResize);
			if (!string.IsNullOrEmpty(Tooltip))
				dic.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!String.IsNullOrEmpty(AlternateText))
				dic.Add("alt", AlternateText);

			if (!AutoResize)
			{
				// Height Width - Used in HTML Generater with ablsoluted position/lyout so when autoResize is not active it must use it.
				if (!string.IsNullOrEmpty(Width))
					dic.Add("ColWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					dic.Add("Height", Height);
			}

			// GxFormat Width
			dic.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			Attribute attribute = Attribute?.GetKBObject(this.Model) as Attribute;
			if (attribute?.Type == eDBType.BLOB)
				dic.Add("PROP_BLOB_DISPLAY", Display);

			return dic;
		}
		#endregion

		#region Web Form
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// Part is cast directly, so a part that is not a FormDesignerPart throws
			// InvalidCastException.
			WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			// Sortable column classes are requested only when this column orders on its title and
			// the export settings enable SortableTableColumns.
			string columnClasses = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && webPanelSettings.Export.SortableTableColumns));

			string attributeName;
			Dictionary<string, object> extraAttributesHTML;
			if (Node is GridColumnsNode)
			{
				extraAttributesHTML = GetPropertiesForGridAttribute();
				// The indexer is used here, so ColumnClass replaces any earlier entry instead of
				// throwing.
				extraAttributesHTML["ColumnClass"] = columnClasses;

				attributeName = Attribute.GetAttributeName(this.Model); 
					
				// A null theme is passed as an empty string.
				sb.Append(WebForm.GridAttribute(attributeName,
															Theme?.ToString() ?? string.Empty,
															Description,
															Visible,
															null,
															extraAttributesHTML));
			}
			else
			{
				// The non-grid output order is: left text, then the attribute markup, then right
				// text. Each optional text is skipped when empty.
				attributeName = Attribute.GetAttributeName(this.Model);
				extraAttributesHTML = GetPropertiesForAttributesSectionAttribute();
				if (!LeftText.IsNullOrEmpty())
				{
					// The left text is prefixed with a selector-based id and its theme, the same
					// pattern used by GenerateWebDescription.
					sb.Append(("{0}_att_LeftText".Format(this.UniqueIdToCssSelector()) + (LeftTextTheme?.ToString() ?? string.Empty)) + LeftText);
				}
				sb.Append(WebForm.Attribute(attributeName,
													Theme?.ToString() ?? string.Empty,
													null,
													extraAttributesHTML));
				// The right text mirrors the left-text pattern, but uses RightTextTheme and
				// appears after the attribute.
				if (!RightText.IsNullOrEmpty())
					sb.Append(("{0}_att_RightText".Format(this.UniqueIdToCssSelector()) + (RightTextTheme?.ToString() ?? string.Empty)) + RightText);

			}
			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			// The grid or non-grid branch follows the same parent-type test used by GetWebForm.
			// The label position and width reach only the non-grid generator.
			if (this.Node is GridColumnsNode)
			{
				return GetResponsiveWebFormGrid();
			}
			else
			{
				return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			// Without label settings, this overload passes null for both labelPosition and
			// labelWidth.
			return GetAbstractWebForm(webFormPart, null, null);
		}
		#endregion

	}
}
