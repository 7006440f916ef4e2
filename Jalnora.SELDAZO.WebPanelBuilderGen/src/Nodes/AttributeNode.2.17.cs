/*
 * Decides which of an attribute node's design properties are shown, and turns the node into web
 * form text. The node takes one path when its parent is a GridColumnsNode (a grid column) and
 * another when it stands alone in a section. IsVisibleProperty answers for each property name,
 * mostly by testing the parent type and reading grid or KB attribute settings. The form generators
 * run the same parent test and fill a property dictionary through one of two private builders.
 * They then pass that dictionary, with the attribute name and theme text, to a helper that emits
 * the markup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Linq;
using System.Text;

using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Guides;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertiesBags.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Descriptors.GeneratorVariables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Descriptors.GeneratorControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Descriptors.GeneratorIcon;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertiesBags.Grids;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each variable and control definition carries a name pattern in which {InternalName} stands
	// for the node's internal name, so a node named Price maps its Label control to
	// TextBlock_var_Price.
	[NodeDefinition("Attribute",
	false,
	"LanviRa.Resources.Icons, Attribute",
	typeof(Icons),
	InternalNameVisible = true,
	InternalNameReadonly = true,
	CaptionProperties = "Attribute",
	ImageProperties = "ElementRelativePosition: Visible:Required")]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Required, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Required, "IsVisible_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Required, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Required, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Required, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.NotBehaviorRequired, ControlVisibilityType_Enum.Required, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.NotBehaviorRequired, ControlVisibilityType_Enum.Required, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.NotBehaviorRequired, ControlVisibilityType_Enum.Required, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.NotBehaviorRequired, ControlVisibilityType_Enum.Required, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.NotBehaviorRequired, ControlVisibilityType_Enum.Required, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.NotBehaviorRequired, ControlVisibilityType_Enum.Required, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.NotBehaviorRequired, ControlVisibilityType_Enum.Required, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.NotBehaviorRequired, ControlVisibilityType_Enum.Required, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("TableContainer", ControlType_Enum.NotBehaviorRequired, ControlVisibilityType_Enum.Required, "Table_Container_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Returns whether the named property is shown for this node, reading sibling values from
		// the given bag. Grid settings are read from Parent.Parent cast to GridNode, so those
		// branches assume a grid column's grandparent is a grid. Any name not listed here reaches
		// the final throw.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName.Equals("Tooltip"))
			{
				return propertyBag.GetPropertyValue<bool>("Visible");
			}
			else if (propertyName.Equals("SelectedByDefault"))
			{
				// The && chain short-circuits, so the grandparent cast is dereferenced only once
				// the parent is known to be a grid column list.
				return ((this as AttributeNode).Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).AllowColumnsSelection && this.AllowRuntimeColumnSelection;

			}
			else if (propertyName.Equals("UseInExport"))
			{
				// Export inclusion is offered only when the owning grid has its Excel report
				// enabled.
				return ((this as AttributeNode).Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).Reports.GetReportSettings(ReportTypes.Excel).Enabled;
			}
			else if (propertyName.Equals("AllowRuntimeColumnSelection"))
			{
				// SelectedByDefault also requires this grid-level switch, so it is hidden whenever
				// this property is hidden.
				return ((this as AttributeNode).Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).AllowColumnsSelection;
			}
			else if (propertyName.Equals("ShowInSmall") || propertyName.Equals("ShowInMedium") || propertyName.Equals("ShowInLarge") || propertyName.Equals("ShowInExtraSmall"))
			{
				// Breakpoint visibility flags apply only to grid columns in forms whose root
				// WebFormNode uses the Responsive generator.
				return (this.Parent is GridColumnsNode) && (this.Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
			}
			else if (propertyName.Equals("LeftText") || propertyName.Equals("RightText"))
			{
				// The side texts and their themes show only outside grid columns, where they are
				// emitted.
				return this.Visible && !(this.Parent is GridColumnsNode);
			}
			else if (propertyName.Equals("LeftTextTheme"))
			{
				// The theme is offered only when there is side text to style; an empty LeftText
				// hides LeftTextTheme even on a visible, non-grid attribute.
				return this.Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && !(this.Parent is GridColumnsNode);
			}
			else if (propertyName.Equals("RightTextTheme"))
			{
				return this.Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && !(this.Parent is GridColumnsNode);
			}
			else if (propertyName.Equals("ContextualHelpValue"))
			{
				return this.Visible;
			}
         else if (propertyName.Equals("DescriptionTheme"))
         {
				// An empty description hides its theme. Otherwise this uses an exact type
				// comparison, so a subclass of GridColumnsNode would not count here, unlike the is
				// checks in the other branches.
				return (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) ? false : this.Parent.GetType() == typeof(GridColumnsNode));
         }
			else if (propertyName.Equals("AlternateText"))
			{
				// The attribute reference comes from the bag's "attribute" value, not from
				// this.Attribute, and only binary attributes get alternate text.
				return this.IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.Part.Model);
			}
			else if (propertyName.Equals("Width") || propertyName.Equals("Height"))
			{

				// Sizes are hidden under AutoResize, matching the builders, which emit no width or
				// height keys in that case.
				if (propertyBag.GetPropertyValue<bool>("AutoResize") == true)
					return false;
				else
					return true;
			}
			else if (propertyName.Equals("Display"))
			{
				// A null reference, or an object that is not an Attribute, yields false; only BLOB
				// attributes offer a display mode.
				Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (attribute!=null)
					return attribute.Type == Jalnora.Genexus.Common.eDBType.BLOB;
				else
					return false;

			}
			else if (propertyName.Equals("ConditionalCellClasses"))
			{
				return (this.Parent is GridColumnsNode);
			}
			else if (propertyName.Equals("IncludeAggregation"))
			{
				if (this.Parent is GridColumnsNode)
				{
					// Aggregation is offered only for grid columns bound to a NUMERIC attribute.
					Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					return attribute != null && attribute.Type == Jalnora.Genexus.Common.eDBType.NUMERIC;
				}
				else
				{
					return false;
				}
			}
         else
				throw new WebPanelDesignerException(string.Format(StringResources.ERROR_IsVisible_Property_NotRecognized, propertyName, (this as BaseDesignerNode).InternalName));
		}

		// Returns false for a null reference or a non-Attribute object, and true only for BINARY
		// attributes.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
         if (kbObjectReference != null)
         {
            Jalnora.Genexus.Common.Objects.Attribute att = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (att != null)
               return (att.Type == Jalnora.Genexus.Common.eDBType.BINARY ? true : false);
         }
         return false;
      }

		public string GenerateWebDescription
		{
			get
			{
				// The pieces are joined without separators; for internal name Price, a null theme
				// and description Cost, the result is TextBlock_att_PriceCost.
				return string.Format("TextBlock_att_{0}", this.InternalName) + (this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty) + this.Description;
			}
		}
		// Builds the property map for an attribute outside a grid. Dictionary.Add throws on a
		// duplicate key, so keys added after the ControlInfo step must not also be set by
		// GetControlInfoProperties.
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			// GxFormat is the position of Format in the array from Enum.GetValues, which is
			// ordered by underlying value. A value absent from that array gives -1.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			//ControlInfo
			ControlInfoNode controlInfoNode = base.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
			  controlInfoNode.GetControlInfoProperties(properties);
			}
			
			properties.Add("AutoResize", this.AutoResize);
			
			if (!String.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			if (!String.IsNullOrEmpty(this.AlternateText))
				properties.Add("alt", this.AlternateText);

			// Explicit sizes are written only when AutoResize is off; empty strings are skipped
			// too.
			if (!this.AutoResize)
			{				
				if (!String.IsNullOrEmpty(this.Width))
					properties.Add("GxWidth", this.Width);

				if (!String.IsNullOrEmpty(this.Height))
					properties.Add("GxHeight", this.Height);
			}

			Jalnora.Genexus.Common.Objects.Attribute attributeElement = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			// The ?. lets an unresolved reference fall through without adding the BLOB display
			// key.
			if (attributeElement?.Type == eDBType.BLOB)
				properties.Add("PROP_BLOB_DISPLAY", this.Display);

			return properties;
		}

		// Builds the property map for a grid column. Width and auto-resize use the Col-prefixed
		// keys, while height uses the plain Height key.
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("ReturnOnClick", this.ReturnOnClick);
			if (this.ReturnOnClick) //This is used for our grids but if we pass the same for colreadonly to an actual grid control all the links within the control break (they can´t e clicked)
				properties.Add("ColReadOnly", true);
			//ControlInfo
			ControlInfoNode controlInfoNode = base.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
			
			properties.Add("ColAutoResize", this.AutoResize);

			if (!String.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			if (!String.IsNullOrEmpty(this.AlternateText))
				properties.Add("alt", this.AlternateText);

			if (!this.AutoResize)
			{				
				if (!String.IsNullOrEmpty(this.Width))
					properties.Add("ColWidth", this.Width);

				if (!String.IsNullOrEmpty(this.Height))
					properties.Add("Height", this.Height);
			}

			// Here GxFormat is added after the ControlInfo properties, so a GxFormat key already
			// set by ControlInfo would make this Add throw.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			Jalnora.Genexus.Common.Objects.Attribute attributeElement = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (attributeElement?.Type == eDBType.BLOB)
				properties.Add("PROP_BLOB_DISPLAY", this.Display);

			return properties;
		}

		// Produces web form text: a GridAttribute entry for grid columns, or the attribute wrapped
		// by optional left and right texts elsewhere.
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
			{
			System.Text.StringBuilder content = new System.Text.StringBuilder();
			if (this.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridColumnsNode)
			{
				Dictionary<string, object> properties = GetPropertiesForGridAttribute();
				// The indexer overwrites any ColumnClass set by ControlInfo instead of throwing.
				// Sorting classes are requested only when the column orders on its title and the
				// designer settings enable sorting.
				properties["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && this.Part.GetSettingsProperties<WebPanelDesignerSettings>().EnableSorting));

				// Grid columns pass description and visibility to the helper, and a null theme
				// becomes an empty string.
				content.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute(this.Attribute.GetName(this.Part.Model), this.Theme != null ? this.Theme.ToString() : string.Empty, this.Description, this.Visible, null, properties));
			}
			else
			{
				string attributeWebForm = this.Attribute.GetName(this.Part.Model);
				Dictionary<string, object> attributeProperties = GetPropertiesForAttributesSectionAttribute();

				if (!String.IsNullOrEmpty(this.LeftText))
					content.Append(string.Format("{0}_att_LeftText", this.InternalName) + (this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty) + this.LeftText);

				content.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(attributeWebForm, this.Theme != null ? this.Theme.ToString() : string.Empty, null, attributeProperties));

				if (!String.IsNullOrEmpty(this.RightText))
					content.Append(string.Format("{0}_att_RightText", this.InternalName) + (this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty) + this.RightText);
			}

			return content.ToString();
			}

		// Grid columns go to GetResponsiveWebFormGrid and ignore the label position and width.
		// Other nodes pass both arguments on to the section builder.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			if (this.Parent is GridColumnsNode)
			{
				return GetResponsiveWebFormGrid();
			}
			else
			{
				return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
			}
		}

		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			// With no label arguments, this passes null for both label position and label width.
			return this.GetAbstractWebForm(webFormPart, null, null);
		}

		private string GetResponsiveWebFormAttributesSection(string labelPosition, string labelWidth)
		{
			Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
			// The label position settings are merged into the same map after the builder has run,
			// so they travel with the attribute properties to WebLayoutHelper.Attribute.
			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute(this.Attribute.GetName(this.Part.Model), this.Theme != null ? this.Theme.ToString() : string.Empty, this.Description, null, properties) ;
		}

	}
}
