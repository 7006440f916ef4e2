/*
 * Models an attribute placed on a web panel designer and turns it into form markup. The class
 * attributes declare the controls, variables and icons tied to the node, each control or variable
 * name built around {InternalName}. Most behaviour branches on whether ParentNode is a
 * GridColumnsNode (a grid column) or not (a plain attributes section). IsVisibleProperty decides
 * which properties the designer offers in each case. GetWebForm and GetAbstractWebForm use the
 * same split to pick a generator: grid columns use GetPropertiesForGridAttribute, while other
 * attributes use GetPropertiesForAttributesSectionAttribute with optional left and right text
 * blocks. Several checks resolve the attribute reference against the model to read its database
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Locations;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Attributes;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Util;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.GXplorer.Service.GeneXus;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.PartsNodes;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using LanviRa.Utils;

using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers.GridColumn;
using Jalnora.SELDAZO.Common.Helpers.GridColumnNodeProperties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Generators;
using Jalnora.SELDAZO.Common.Translation;
using Jalnora.SELDAZO.Common.Workarounds;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("Label", ControlType_Enum.String, ControlVisibilityType_Enum.Visible_NULL, "TextBlock_var_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Visible_NULL, "GridKey_{InternalName}", generateEvenIfInternalNameIsEmpty: true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Visible_NULL, "IsVisible_{InternalName}", generateEvenIfInternalNameIsEmpty: true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.String, ControlVisibilityType_Enum.Visible_NULL, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.String, ControlVisibilityType_Enum.Visible_NULL, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("LeftText", ControlType_Enum.String, ControlVisibilityType_Enum.Visible_NULL, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.String, ControlVisibilityType_Enum.Visible_NULL, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.String, ControlVisibilityType_Enum.Visible_NULL, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.String, ControlVisibilityType_Enum.Visible_NULL, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible_NULL, "S_{InternalName}", generateEvenIfInternalNameIsEmpty: true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Visible_NULL, "Aggregation_{InternalName}", generateEvenIfInternalNameIsEmpty: true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible_NULL, "SelectionSummary_{InternalName}", generateEvenIfInternalNameIsEmpty: true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.String, ControlVisibilityType_Enum.Visible_NULL, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.String, ControlVisibilityType_Enum.Visible_NULL, "Table_Container_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition: Visible:Required"
	)]
	public partial class AttributeNode : BaseDesignerNode,
		IElementRelativePosition,
		IWebFormGenerator,
		IAbstractWebFormGenerator,
		INodeIsVisibleProperty,
		INodeGetDefaultValue,
		IVariablesGenerator,
		IGridAttributeNode,
		IGridItem,
		IGetAvailableConditionalColumnClasses,
		IGetCommands,
		IDataItem,
		ICustomizableColumn,
		IStandardGridDataColumn,
		IStandardGridColumn
	{
		#region Overrides

		// Answers whether the designer should show a property, mostly based on the parent node
		// kind and on values already in the bag. Any name without a case throws
		// WebPanelDesignerException, so every property routed here needs a matching case.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Tooltip":
					// Reads Visible from the supplied bag rather than the node's own Visible
					// property, so it follows the value being edited.
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "DescriptionTheme":
					// An empty or null Description hides its theme; otherwise the theme is shown
					// only outside grid columns.
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						return false;
					return this.ParentNode.GetType() != typeof(GridColumnsNode);
				case "LeftText":
				case "RightText":
					// Left and right texts are only generated for attributes-section nodes, so
					// grid columns never show them, and neither does a hidden attribute.
					if (Visible)
						return this.ParentNode.GetType() != typeof(GridColumnsNode);
					return false;
				case "LeftTextTheme":
					if (Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
						return this.ParentNode.GetType() != typeof(GridColumnsNode);
					return false;
				case "RightTextTheme":
					if (Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
						return this.ParentNode.GetType() != typeof(GridColumnsNode);
					return false;
				case "SelectedByDefault":
					// The check relies on a GridColumnsNode's parent being a GridNode; if the `as`
					// cast gave null, the property access would throw.
					if ((this.ParentNode is GridColumnsNode) && (this.ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection)
						return AllowRuntimeColumnSelection;
					return false;
				case "UseInExport":
					if (this.ParentNode is GridColumnsNode)
					{
						GridNode gridNode = this.ParentNode.ParentNode as GridNode;
						// UseInExport applies only to grid columns whose grid has an enabled Excel
						// report.
						return ReportHelper.IsEnabled(ReportHelper.GetReport(gridNode.Reports, ReportTypes.Excel));
					}
					return false;
				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
					if (this.ParentNode is GridColumnsNode)
						return (Part.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Abstract;
					return false;
				case "ContextualHelpValue":
					return Visible;
				case "AllowRuntimeColumnSelection":
					if (this.ParentNode is GridColumnsNode)
						return (this.ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection;
					return false;
				case "IncludeAggregation":
					{
						if ((this.ParentNode is GridColumnsNode))
						{
							// An unset reference or one that no longer resolves gives null, which
							// hides the aggregation option; only numeric attributes can aggregate.
							Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
							return attribute != null && attribute.Type == eDBType.NUMERIC;
						}
						return false;
					}
				case "Display":
					{
						Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
						// Display only matters for multimedia blob attributes, matching the
						// PROP_BLOB_DISPLAY entry the property builders add.
						return attribute != null && attribute.Type == eDBType.MULTIMEDIA_BLOB;
					}
				case "ConditionalCellClasses":
					return (this.ParentNode is GridColumnsNode);
				case "AlternateText":
					// Uses the reference stored in the bag, not this.Attribute, so the answer
					// reflects the pending value.
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("Attribute"), Part.Model);
				case "Width":
				case "Height":
					// Width and Height are hidden while AutoResize is on, because both property
					// builders emit sizes only when AutoResize is false.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				default:
					throw new WebPanelDesignerException(string.Format(WebPanelNodesResources.InvalidPropertyName, propertyName, this.DebugIdentifier));
			}
		}

		// Returns false for a null reference, a reference that no longer resolves, or an object
		// that is not an Attribute.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			// If there isn't an Attribute, it might get broken at some point and didn't find an image to show
			Genexus.Common.Objects.Attribute attribute = kbObjectReference?.GetKBObject(model) as Genexus.Common.Objects.Attribute;
			return attribute != null && attribute.Type == eDBType.IMAGE;
		}

		#endregion

		#region IWebFormGenerator Members
		
		public string GenerateWebDescription
		{
			get
			{
				// Example: InternalName "Price" produces the text block id "TextBlock_att_Price";
				// a null DescriptionTheme becomes an empty theme string.
				return WebForm.Textblock(string.Format("TextBlock_att_{0}", InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);
			}
		}

		// Builds the control properties for an attribute outside a grid. Every entry goes in
		// through Add, which throws on a duplicate key, so none of the keys added after
		// ControlInfoProperties may already be in the map.
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			// Stores Format's position in Enum.GetValues, which sorts by underlying value, not the
			// raw number. For example, values 0, 5 and 10 with Format = 10 give 2. A value the
			// enum does not define gives -1.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			ControlInfoNode controlInfoNode = SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfoNode, properties, Theme.ToString());

			properties.Add("AutoResize", this.AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

			if (!string.IsNullOrEmpty(AlternateText))
				properties.Add("alt", AlternateText);

			// Explicit sizes are emitted only when AutoResize is off, and empty strings are
			// skipped.
			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);

				if (!string.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}

			Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			// For an unresolved attribute the null-conditional Type is null, so the comparison is
			// false and no display entry is added.
			if (attribute?.Type == eDBType.MULTIMEDIA_BLOB)
				properties.Add("PROP_BLOB_DISPLAY", Display);

			return properties;
		}

		// Grid column counterpart of the builder above: the same inputs map to column keys
		// (ColAutoResize, ColWidth), while height stays "Height".
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("ReturnOnClick", ReturnOnClick);
			// A column that returns on click is also forced read-only.
			if (ReturnOnClick)
				properties.Add("ColReadOnly", true);

			ControlInfoNode controlInfoNode = SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
				ControlInfoPropertiesHelper.ControlInfoProperties(controlInfoNode, properties, Theme.ToString());

			properties.Add("ColAutoResize", this.AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

			if (!string.IsNullOrEmpty(AlternateText))
				properties.Add("alt", AlternateText);

			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("ColWidth", Width);

				if (!string.IsNullOrEmpty(Height))
					properties.Add("Height", Height);
			}

			// Same enum-position encoding as the attributes-section builder.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			bool isMultimedia = attribute?.Type == eDBType.MULTIMEDIA_BLOB;

			if (isMultimedia)
				properties.Add("PROP_BLOB_DISPLAY", Display);

			return properties;
		}

		// Returns the markup for the node. For a grid column it emits one grid attribute.
		// Otherwise it emits left text, attribute, then right text, in that order.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder html = new StringBuilder();

			if (this.ParentNode is GridColumnsNode)
			{
				// EvaluateRuntime returns an object; the cast assumes it yields the attribute name
				// as a string and throws otherwise.
				string attributeName = (string)this.Attribute.EvaluateRuntime(Part.Model);
				Dictionary<string, object> properties = GetPropertiesForGridAttribute();
				// Order-on-title classes are requested only when the column allows them and the
				// panel's WebPanelDesignerSettings enable OrderOnColumnTitle. The indexer
				// overwrites any ColumnClass the builder may already have set.
				properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().OrderOnColumnTitle));

				html.Append(WebForm.GridAttribute(attributeName, Theme != null ? Theme.ToString() : string.Empty, Description, Visible, null, properties));
			}
			else
			{
				Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
				string attributeName = (string)this.Attribute.EvaluateRuntime(Part.Model);

				if (!string.IsNullOrEmpty(LeftText))
				{
					// Example: InternalName "Price" gives the text block id "Price_att_LeftText";
					// a null LeftTextTheme becomes an empty theme string.
					html.Append(WebForm.Textblock(string.Format("{0}_att_LeftText", InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
				}

				html.Append(WebForm.Attribute(attributeName, Theme != null ? Theme.ToString() : string.Empty, null, properties));

				if (!string.IsNullOrEmpty(RightText))
				{
					html.Append(WebForm.Textblock(string.Format("{0}_att_RightText", InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
				}
			}

			return html.ToString();
		}


		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Generates the web form for the node.
		/// </summary>
		/// <param name="webFormPart">The WebForm part.</param>
		/// <returns>The html code.</returns>
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			// labelPosition and labelWidth are passed on only for the attributes-section layout;
			// the grid path does not use them.
			if (this.ParentNode is GridColumnsNode)
			{
				return GetResponsiveWebFormGrid();
			}
			else
			{
				return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
			}
		}

		#endregion
	}
}
