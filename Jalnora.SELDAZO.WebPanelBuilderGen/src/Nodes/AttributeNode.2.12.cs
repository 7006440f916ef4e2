/*
 * Decides which designer properties of an attribute node are shown, and turns the node into web
 * form markup. The deciding factor is whether the parent is a grid columns node. IsVisibleProperty
 * answers for one property name at a time, reading the node's own values, the property bag being
 * edited, the grandparent grid and the attribute resolved from the root model. GetWebForm takes
 * the grid-column path or the attributes-section path and builds a property dictionary for the
 * WebForm helpers; GetAbstractWebForm makes the same split for the responsive generators.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control and variable definitions below give name patterns that embed the node's
	// InternalName, so every generated control or variable name is unique per node.
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Component, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[NodeDefinitionAttribute("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[VariableDefAttribute("GridKey", VariableVisibilityType_Enum.Default, "GridKey_{InternalName}", true)]
	[VariableDefAttribute("IsVisibleVariable", VariableVisibilityType_Enum.Default, "IsVisible_{InternalName}", true)]
	[ControlDefAttribute("RightText", ControlType_Enum.Component, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDefAttribute("RunTimeSelectionTextBlock", ControlType_Enum.Component, ControlVisibilityType_Enum.Visible, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.Component, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[VariableDefAttribute("AggregationVariable", VariableVisibilityType_Enum.Default, "Aggregation_{InternalName}", true)]
	[IconDefAttribute("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDefAttribute("Label", ControlType_Enum.Component, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[IconDefAttribute("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Default, "S_{InternalName}", true)]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Default, "SelectionSummary_{InternalName}", true)]
	[ControlDefAttribute("GridSettingsContainer", ControlType_Enum.Component, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDefAttribute("ContextHelpImage", ControlType_Enum.Component, ControlVisibilityType_Enum.Visible, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDefAttribute("LeftText", ControlType_Enum.Component, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Component, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Some branches read the node's current state, such as Visible and
		// AllowRuntimeColumnSelection; others read the bag passed in, such as AutoResize, Visible
		// for Tooltip, and the texts.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) {
			if (propertyName == "LeftText" || propertyName == "RightText") {
				if (Visible) {
					// GetType() == typeof(...) needs the exact type, so a subclass of
					// GridColumnsNode fails here, while the `is` checks further down accept
					// subclasses.
					return ParentNode.GetType() == typeof(GridColumnsNode);
				}
				else {
					return false;
				}
			}

			if (propertyName == "ShowInSmall" || propertyName == "ShowInMedium" || propertyName == "ShowInLarge" || propertyName == "ShowInExtraSmall") {
				if (!(ParentNode is GridColumnsNode))
					return false;
				// Breakpoint visibility flags apply only to grid columns, and only when the root
				// form uses the Responsive generator.
				return (GetRoot().RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
			}

			if (propertyName == "Width" || propertyName == "Height") {
				return !propertyBag.GetPropertyValue<bool>("AutoResize");
			}
			else if (propertyName == "Tooltip") {
				return propertyBag.GetPropertyValue<bool>("Visible");
			}
			else if (propertyName == "RightTextTheme") {
				if (Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"))) {
					return ParentNode.GetType() == typeof(GridColumnsNode);
				}
				else {
					return false;
				}
			}
			else if (propertyName == "LeftTextTheme") {
				if (Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"))) {
					return ParentNode.GetType() == typeof(GridColumnsNode);
				}
				else {
					return false;
				}
			}
			else if (propertyName == "AllowRuntimeColumnSelection") {
				if (!(ParentNode is GridColumnsNode))
					return false;
				// A GridColumnsNode parent is taken to sit under a GridNode; the column option
				// follows the grid-level switch.
				return (ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection;
			}
			else if (propertyName == "SelectedByDefault") {
				// Both the grid-level switch and this column's own runtime-selection flag must be
				// on before a default selection makes sense.
				if (!(ParentNode is GridColumnsNode) || !(ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection)
					return false;
				return AllowRuntimeColumnSelection;
			}
			else if (propertyName == "DescriptionTheme") {
				if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
					return false;
				return ParentNode.GetType() == typeof(GridColumnsNode);
			}
			else if (propertyName == "ConditionalCellClasses")
			{
				return ParentNode is GridColumnsNode;
			}
			else if (propertyName == "AlternateText")
			{
				// Alternate text applies only when the referenced attribute is a bitmap.
				return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), GetRoot().Model);
			}
			else if (propertyName == "UseInExport")
			{
				if (!(ParentNode is GridColumnsNode))
					return false;
				GridNode gridNode = ParentNode.ParentNode as GridNode;
				// Export inclusion is offered only while the grid's Excel report is enabled.
				return gridNode.Reports.GetReport(ReportTypes.Excel).Enabled;
			}
			else if (propertyName == "IncludeAggregation")
			{
				if (!(ParentNode is GridColumnsNode))
					return false;
				KBObjectReference attribute = Attribute;
				// A null reference, or one that resolves to something other than an Attribute,
				// hides the property.
				Jalnora.Genexus.Common.Objects.Attribute attr = (attribute != null ? attribute.GetObject(this.Model) : null) as Jalnora.Genexus.Common.Objects.Attribute;
				if (attr == null)
					return false;
				// Aggregation is offered only for numeric attributes.
				return attr.Type == eDBType.NUMERIC;
			}
			else if (propertyName == "Display")
			{
				KBObjectReference attribute = Attribute;
				Jalnora.Genexus.Common.Objects.Attribute attr = (attribute != null ? attribute.GetObject(this.Model) : null) as Jalnora.Genexus.Common.Objects.Attribute;
				if (attr == null)
					return false;
				// Display is offered only for BLOB attributes; the generators below emit
				// PROP_BLOB_DISPLAY under the same condition.
				return attr.Type == eDBType.BLOB;
			}
			else if (propertyName == "ContextualHelpValue")
			{
				return Visible;
			}

			// Any name not handled above throws, so each property the designer queries visibility
			// for must have a branch here.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnknownProperty, propertyName, this.GetType()));
		}
		
		// Returns false when the reference is null or does not resolve to an Attribute in the
		// given model.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if (kbObjectReference != null) {
				Jalnora.Genexus.Common.Objects.Attribute att = kbObjectReference.GetObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (att != null)
					return att.Type == eDBType.BITMAP;
			}

			return false;
		}

		public string GenerateWebDescription {
			get {
				// An InternalName of "Total" yields the label control name "TextBlock_att_Total";
				// a null DescriptionTheme becomes an empty theme string.
				string labelControlName = string.Format("TextBlock_att_{0}", this.InternalName); //Label name
				return WebForm.TextBlock(labelControlName, (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty), Description);
			}
		}
		
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();

			// GxFormat holds the position of Format in the array from Enum.GetValues, which is
			// sorted by value, not the underlying number. Array.IndexOf gives -1 if Format is not
			// a defined value.
			dict.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			ControlInfoNode node = SelectSingleElement("ControlInfo") as ControlInfoNode;
			// The ControlInfo child writes its own keys into the same dictionary. Any key it adds
			// must not be added again below, because Dictionary.Add throws on a duplicate key.
			if (node != null)
				Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(node, dict, Theme.ToString());

			dict.Add("AutoResize", AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
				dict.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
			
			if (!string.IsNullOrEmpty(AlternateText))
				dict.Add("alt", AlternateText);

			// Explicit size is written only when AutoResize is off, which matches Width and Height
			// being hidden in the designer while AutoResize is on.
			if (!AutoResize) {
				if (!string.IsNullOrEmpty(Width))
					dict.Add("GxWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					dict.Add("GxHeight", Height);
			}

			Jalnora.Genexus.Common.Objects.Attribute att = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (att != null && att.Type == eDBType.BLOB)
				dict.Add("PROP_BLOB_DISPLAY", Display);

			return dict;
		}

		// Grid columns use Col-prefixed keys for read-only, auto-resize and width, but plain
		// Height. GxFormat is added after the ControlInfo keys here, not before them as in the
		// attributes-section version.
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("ReturnOnClick", ReturnOnClick);
			
			// A column that returns on click is always marked read-only.
			if (ReturnOnClick)
				dict.Add("ColReadOnly", true);
			
			ControlInfoNode node = SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (node != null)
				Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(node, dict, Theme.ToString());

			dict.Add("ColAutoResize", AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
				dict.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
			
			if (!string.IsNullOrEmpty(AlternateText))
				dict.Add("alt", AlternateText);

			if (!AutoResize) {
				if (!string.IsNullOrEmpty(Width))
					dict.Add("ColWidth", Width);
				if (!string.IsNullOrEmpty(Height))
					dict.Add("Height", Height);
			}

			dict.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			Jalnora.Genexus.Common.Objects.Attribute att = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (att != null && att.Type == eDBType.BLOB)
				dict.Add("PROP_BLOB_DISPLAY", Display);

			return dict;			
		}

		public string GetWebForm(WebFormPart webFormPart) {
			StringBuilder sb = new StringBuilder();
			if (ParentNode is GridColumnsNode)
			{
				Dictionary<string, object> columnsProps = GetPropertiesForGridAttribute();
				// The indexer sets ColumnClass, replacing any value ControlInfo supplied. The
				// sorting class is requested only if the column orders on its title and the
				// designer settings enable sorting by clicking the header.
				columnsProps["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)GetRoot()).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().EnableSortingWhenClickingRelatedHeader));
				// Attribute is dereferenced without a null check, so a column must reference an
				// attribute before generation.
				string attInternalName = Attribute.GetName(GetRoot().Model);
				sb.Append(WebForm.GridAttribute(attInternalName, (Theme != null ? Theme.ToString() : string.Empty), Description, Visible, null, columnsProps));
			}
			else
			{
				string attInternalName = Attribute.GetName(GetRoot().Model);
				Dictionary<string, object> controlProps = GetPropertiesForAttributesSectionAttribute();
				// The left text block is appended before the attribute control and the right one
				// after it, giving left text, attribute, right text in the markup; empty texts
				// produce no block.
				if (!string.IsNullOrEmpty(LeftText))
					sb.Append(WebForm.TextBlock(string.Format("{0}_att_LeftText", this.InternalName), (LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty), LeftText));

				sb.Append(WebForm.Attribute(attInternalName, (Theme != null ? Theme.ToString() : string.Empty), null, controlProps));

				if (!string.IsNullOrEmpty(RightText))
					sb.Append(WebForm.TextBlock(string.Format("{0}_att_RightText", this.InternalName), (RightTextTheme != null ? RightTextTheme.ToString() : string.Empty), RightText));
			}

			return sb.ToString();
		}

		// labelPosition and labelWidth are passed only to the attributes-section generator; the
		// grid-column path does not use them.
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth) {
			if (ParentNode is GridColumnsNode)
				return GetResponsiveWebFormGrid();
			return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
		}
	}
}
