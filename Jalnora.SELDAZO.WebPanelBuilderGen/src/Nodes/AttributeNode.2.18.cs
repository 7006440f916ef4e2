/*
 * Decides which designer properties are shown for an attribute placed on a web panel, and renders
 * that attribute as web form markup. Nearly every path branches on whether the node's owner is a
 * GridColumnsNode. Grid columns use GetPropertiesForGridAttribute and WebForm.GridAttribute, with
 * keys prefixed by "Col". Other placements use GetPropertiesForAttributesSectionAttribute, with
 * optional left and right text blocks around the attribute. The referenced attribute is resolved
 * against the model on every call, and its type (BLOB, NUMERIC, IMAGE) gates the type-specific
 * properties.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Multimedia;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true,
		CaptionProperties = "Attribute", ImageProperties = nameof(IElementRelativePosition.ElementRelativePosition) + ": " + nameof(Visible) + ":" + nameof(Required))]

	#region Control catalog types (For PanelBuilder Console)

	[ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Optional, "Table_Container_{InternalName}", true)]		
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Optional, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Optional, "{InternalName}_var_LeftText", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Optional, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.Optional, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Optional, "RunTimeSelection_TextBlock_{InternalName}", true)]

	[ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Optional, "TextBlock_var_Required_{InternalName}", true )]
	[ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.Optional, "TextBlock_var_{InternalName}", true )]
	[ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Optional, "{InternalName}_att_ContextHelpImage", true )]

	#endregion

	#region Variables catalog types (For PanelBuilder Console)

	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Optional, "IsVisible_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Optional, "GridKey_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Optional, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Optional, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Optional, "SelectionSummary_{InternalName}", true)]

	#endregion

	#region Icons catalog types (For PanelBuilder Console)

	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]

	#endregion
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
		IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		#region INodeIsVisibleProperty Inteface Methods
		// Returns whether a named designer property should be shown for this node. Some cases read
		// the pending value from propertyBag (Visible, AutoResize, RightText), while others read
		// the node's own fields. Any name not listed falls through to the exception at the end.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "<Pending>")]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(Display):
					// Display is offered only when the reference resolves to a BLOB attribute. A
					// null reference, or a reference to an object that is not an Attribute, gives
					// false.
					if (Attribute?.GetKBObject(Model) as Attribute is { } attribute)
						return attribute.Type == Jalnora.Genexus.Common.eDBType.BLOB;
					return false;
				case "RightText":
					// These cases compare the exact owner type, while other cases use "is
					// GridColumnsNode".
					return Visible && Owner.GetType() != typeof(GridColumnsNode);
				case "LeftText":
					return Visible && Owner.GetType() != typeof(GridColumnsNode);
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "ConditionalCellClasses":
					return Owner is GridColumnsNode;
				case nameof(Width):
				case nameof(Height):
					// Width and Height are hidden while AutoResize is on. This matches the
					// property builders, which skip size keys in that case.
					return (!propertyBag.GetPropertyValue<bool>("AutoResize"));
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					// Breakpoint flags apply only to grid columns, and only when the root
					// WebFormNode uses the abstract generator.
					if (!(this.Owner is GridColumnsNode))
						return false;
					return (this.GetWebFormPart().RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
				case "SelectedByDefault":
					// SelectedByDefault requires both the parent grid and this column to allow
					// runtime column selection. Owner.Owner is expected to be a GridNode.
					if (!(this.Owner is GridColumnsNode) || !(this.Owner.Owner as GridNode).AllowRuntimeColumnSelection)
						return false;
					return AllowRuntimeColumnSelection;
				case "AllowRuntimeColumnSelection":
					return (this.Owner is GridColumnsNode) ? (this.Owner.Owner as GridNode).AllowRuntimeColumnSelection : false;
				case "IncludeAggregation":
					// Aggregation is offered only for numeric attributes inside a grid.
					return this.Owner is GridColumnsNode && (Attribute?.GetKBObject(Model) as Attribute)?.Type == Jalnora.Genexus.Common.eDBType.NUMERIC;
				case "UseInExport":
					// Export inclusion follows whether the Excel report is enabled in the parent
					// grid's report part.
					return this.Owner is GridColumnsNode ? (this.Owner.Owner as GridNode).GetGridReportPart().GetReport(ReportTypes.Excel).Enabled : false;
				case "RightTextTheme":
					return this.Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>(nameof(RightText))) && this.Owner.GetType() != typeof(GridColumnsNode);
				case "LeftTextTheme":
					return this.Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>(nameof(LeftText))) && this.Owner.GetType() != typeof(GridColumnsNode);
				case "AlternateText":
					// The reference is read from the bag under the key "attribute", so alternate
					// text appears only for image attributes.
					return this.IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.GetWebFormPart().Model);
				case "DescriptionTheme":
					return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>(nameof(Description))) && this.Owner.GetType() != typeof(GridColumnsNode);
				case "ContextualHelpValue":
					return Visible;
			}
			// Reaching this point means the property name has no case above. The resource message
			// is formatted with the property name and the node's full type name.
			throw new WebPanelDesignerException(string.Format(WebPanelDesigner.ResManager.GetString("IsVisiblePropertyNotHandled"), propertyName, this.GetType().FullName));
		}
		#endregion

		// A null reference or a non-Attribute object yields false through the null-conditional
		// cast.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if ((kbObjectReference?.GetKBObject(model) as Attribute) is { } attribute)
				return (attribute.Type == Jalnora.Genexus.Common.eDBType.IMAGE);
			return false;
		}

		// Builds a text block whose control name embeds the node Id; for example, Id 7 gives
		// "TextBlock_att_7". A null DescriptionTheme becomes an empty class string.
		public string GenerateWebDescription => Jalnora.Genexus.Common.Helpers.WebForm.TextBlock("TextBlock_att_{0}".FormatWithInvariantCulture(Id), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);

		// Collects the properties for an attribute outside a grid. GxFormat stores the position of
		// Format among the Enum.GetValues results, which are ordered by underlying value. An
		// undefined value gives -1.
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> html5Properties = new Dictionary<string, object>();
			var parameterList = Enum.GetValues(typeof(Format_Enum));
			html5Properties.Add("GxFormat", Array.IndexOf(parameterList, Format));
			// The optional ControlInfo child writes into the same dictionary before the later Add
			// calls. Those calls throw ArgumentException if ControlInfo already wrote the same
			// key.
			if (this.SelectSingleElement("ControlInfo") is ControlInfoNode controlInfo)
				controlInfo.GetControlInfoProperties(html5Properties);
			html5Properties.Add("AutoResize", AutoResize);
			if (!String.IsNullOrEmpty(Tooltip))
				html5Properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!String.IsNullOrEmpty(AlternateText))
				html5Properties.Add("alt", this.AlternateText);

			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
					html5Properties.Add("GxWidth", this.Width);
				if (!String.IsNullOrEmpty(this.Height))
					html5Properties.Add("GxHeight", this.Height);
			}

			// PROP_BLOB_DISPLAY is emitted only for BLOB attributes, the same rule that makes
			// Display visible.
			if ((this.Attribute?.GetKBObject(this.Model) as Attribute)?.Type == Jalnora.Genexus.Common.eDBType.BLOB)
				html5Properties.Add("PROP_BLOB_DISPLAY", this.Display);

			return html5Properties;
		}

		// Grid counterpart of the attribute-section builder, using column key names (ColWidth,
		// ColAutoResize). ReturnOnClick is always written, and a true value also marks the column
		// read-only.
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> html5Properties = new Dictionary<string, object>();
			html5Properties.Add("ReturnOnClick", this.ReturnOnClick);
			if (this.ReturnOnClick == true)
				html5Properties.Add("ColReadOnly", true);
			if (this.SelectSingleElement("ControlInfo") is ControlInfoNode controlInfo)
				controlInfo.GetControlInfoProperties(html5Properties);
			html5Properties.Add("ColAutoResize", AutoResize);
			if (!String.IsNullOrEmpty(Tooltip))
				html5Properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			if (!String.IsNullOrEmpty(AlternateText))
				html5Properties.Add("alt", this.AlternateText);
			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
					html5Properties.Add("ColWidth", this.Width);
				if (!String.IsNullOrEmpty(this.Height))
					html5Properties.Add("Height", this.Height);
			}

			// Here GxFormat is added after ControlInfo has run, so ControlInfo must not supply it
			// either, or Add throws.
			var parameterList = Enum.GetValues(typeof(Format_Enum));
			html5Properties.Add("GxFormat", Array.IndexOf(parameterList, Format));

			if ((this.Attribute?.GetKBObject(this.Model) as Attribute)?.Type == Jalnora.Genexus.Common.eDBType.BLOB)
				html5Properties.Add("PROP_BLOB_DISPLAY", this.Display);

			return html5Properties;
		}

		// Produces the classic web form markup. A grid column returns early with a single
		// GridAttribute element. Any other placement concatenates the left text block, the
		// attribute, and the right text block, in that order.
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> html5Properties;
			string attributeName;
			if (this.Owner is GridColumnsNode)
			{
				html5Properties = GetPropertiesForGridAttribute();
				// The indexer overwrites any ColumnClass that ControlInfo may have set. The
				// classes depend on title ordering being generated and on the UseBootstrapClasses
				// setting.
				html5Properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.GetWebFormPart()).GetSettingsProperties<WebPanelDesignerSettings>().UseBootstrapClasses));
				stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute((string)Attribute.GetPropertyValue(this.GetWebFormPart().Model), Theme != null ? Theme.ToString() : string.Empty, Description, Visible, null, html5Properties));
				return stringBuilder.ToString();
			}

			// The attribute name is resolved through the model before the properties are built.
			// The text block ids use the node Id; for example, Id 5 gives "5_att_LeftText" and
			// "5_att_RightText".
			attributeName = (string)Attribute.GetPropertyValue(this.GetWebFormPart().Model);
			html5Properties = GetPropertiesForAttributesSectionAttribute();

			if (this.LeftText.IsNotNullAndNotEmpty())
				stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock("{0}_att_LeftText".FormatWithInvariantCulture(Id), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));

			stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(attributeName, Theme != null ? Theme.ToString() : string.Empty, null, html5Properties));

			if (RightText.IsNotNullAndNotEmpty())
				stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock("{0}_att_RightText".FormatWithInvariantCulture(Id), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
			return stringBuilder.ToString();
		}

		#region IAbstractWebFormGenerator members
		// Responsive rendering. labelPosition and labelWidth are used only outside a grid; grid
		// columns go to GetResponsiveWebFormGrid.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			if(this.Owner is GridColumnsNode)  
				return GetResponsiveWebFormGrid();
			return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
		}

		// Overload without label settings, so the label position helper receives nulls.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			return GetAbstractWebForm(webFormPart, null, null);
		}

		// Starts from the same properties as the classic attribute section, adds the label
		// position and width through WebFormHelper, then passes the Description as the label text.
		private string GetResponsiveWebFormAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> html5Properties = this.GetPropertiesForAttributesSectionAttribute();
			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, html5Properties);
			return WebLayoutHelper.Attribute((string)Attribute.GetPropertyValue(this.GetWebFormPart().Model), Theme != null ? Theme.ToString() : string.Empty, Description, null, html5Properties);
		}
		#endregion
	}
}
