/*
 * Partial of the designer node for one attribute placed on a web panel. It decides which
 * properties the designer shows, based on the parent node, the attribute's database type and other
 * property values. It also builds the key/value property sets for the generated control, one for
 * an attribute outside a grid and one for a grid column. Both builders resolve the attribute
 * through the model, merge settings from an optional ControlInfo child and add size keys only when
 * auto-resize is off.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Themes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Generation;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Conversion;
using Jalnora.SELDAZO.Common.DataSource;
using Jalnora.SELDAZO.Common.EventHandlers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.References;
using Artech.Common.Helpers.UserControls;
using Artech.Common.Helpers.Types;
using Jalnora.SELDAZO.Common.VisualSettings.Grid;
using Jalnora.SELDAZO.Common.DataSource.Structure;
using Jalnora.SELDAZO.Common.Attributes;
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Control and variable names come from the patterns below with {InternalName} replaced; for
	// InternalName "Price" the label is "TextBlock_var_Price" and the row selection variable is
	// "S_Price".
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("Label", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Private, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Private, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Returns whether the designer should show the named property for this node; any name not
		// handled in the switch throws WebPanelDesignerException, so a newly added property needs
		// its own case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LeftText":
				case "RightText":
					// Exact type comparison, so a parent that is a subclass of GridColumnsNode
					// hides these, unlike the "is" checks in other cases.
					return Visible && Parent.GetType() == typeof(GridColumnsNode);
				case "UseInExport":
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).Report == ReportTypes.Report;
				case "DescriptionTheme":
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType() == typeof(GridColumnsNode);
				case "ContextualHelpValue":
					return Visible;
				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;
				case "IncludeAggregation":
					// Aggregation is offered only for a grid column whose attribute resolves in
					// the model and has a NUMERIC type.
					if (this.Parent is GridColumnsNode && this.Attribute != null)
					{
						var attribute = (this.Attribute.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute);
						if (attribute != null)
						{
							return attribute.Type == eDBType.NUMERIC;
						}
					}
					return false;
				case "LeftTextTheme":
					return (Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && Parent.GetType() == typeof(GridColumnsNode));
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					// The four breakpoint flags apply only to grid columns on a form whose root
					// uses the Responsive generator.
					return (Parent is GridColumnsNode && (Instance.Root as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive);
				case "RightTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && Parent.GetType() == typeof(GridColumnsNode);
				case "Tooltip":
					// Reads Visible from the property bag being edited rather than from the node's
					// own Visible property.
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "Display":
					if (this.Attribute != null)
					{
						var attribute = (this.Attribute.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute);
						if (attribute != null)
						{
							// Display is shown only for BLOB attributes; an unset or unresolved
							// attribute hides it.
							return attribute.Type == eDBType.BLOB;
						}
					}
					return false;
				case "Width":
				case "Height":
					// Explicit sizes matter only when AutoResize is off.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "AlternateText":
					// The bag key here is lowercase "attribute".
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), Instance.Model);
				case "AllowRuntimeColumnSelection":
					if (Parent is GridColumnsNode)
					{
						return (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
					}
					return false;
				case "SelectedByDefault":
					// Requires runtime column selection on both the owning grid and this column.
					return (Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection);
				default:
					throw new WebPanelDesignerException(string.Format("Property '{0}' is not defined for node '{1}'.", propertyName, Name));
			}
		}

		// Returns false for a null reference, an object that is not an attribute, or any type
		// other than IMAGE.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			Jalnora.Genexus.Common.Objects.Attribute att;
			if (kbObjectReference != null)
			{
				att = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (att != null)
				{
					return att.Type == eDBType.IMAGE;
				}
			}
			return false;
		}

		// For InternalName "Name" with no DescriptionTheme and Description "Customer", the result
		// is "TextBlock_att_NameCustomer".
		public string GenerateWebDescription => string.Format("TextBlock_att_{0}", InternalName) + (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty) + Description;

		// Property set for an attribute outside a grid. Dictionary.Add throws on a key already
		// present, so ControlInfoPropertiesHelper must not write any key added after it here.
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> attributeControlProperties = new Dictionary<string, object>();
			// GxFormat is Format's position in the array from Enum.GetValues, which is sorted by
			// underlying value; it is -1 if Format is not a defined member.
			attributeControlProperties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
			var settingsNode = SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (settingsNode != null)
			{
				ControlInfoPropertiesHelper.ControlInfoProperties(settingsNode, attributeControlProperties, Theme.ToString());
			}
			attributeControlProperties.Add("AutoResize", AutoResize);
			if (!string.IsNullOrEmpty(Tooltip))
			{
				// The tooltip goes through ParseQuotesInText, while the alternate text is stored
				// as is.
				attributeControlProperties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
			if (!string.IsNullOrEmpty(AlternateText))
			{
				attributeControlProperties.Add("alt", AlternateText);
			}
			// With AutoResize on, Width and Height are left out even when set; empty values are
			// skipped too.
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					attributeControlProperties.Add("GxWidth", Width);
				}
				if (!string.IsNullOrEmpty(Height))
				{
					attributeControlProperties.Add("GxHeight", Height);
				}
			}
			// The null-conditional leaves attribute null when no attribute is set, so the BLOB key
			// is skipped.
			var attribute = (Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute);
			if (attribute != null && attribute.Type == eDBType.BLOB)
			{
				attributeControlProperties.Add("PROP_BLOB_DISPLAY", this.Display);
			}
			return attributeControlProperties;
		}
		// Property set for a grid column; it uses column keys (ColAutoResize, ColWidth) but a
		// plain "Height", and adds GxFormat after the ControlInfo merge, unlike the other builder.
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> gridControlProperties = new Dictionary<string, object>();
			gridControlProperties.Add("ReturnOnClick", ReturnOnClick);
			if (ReturnOnClick)
			{
				// A column that returns on click is also made read-only.
				gridControlProperties.Add("ColReadOnly", true);
			}
			var settingsNode = SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (settingsNode != null)
			{
				ControlInfoPropertiesHelper.ControlInfoProperties(settingsNode, gridControlProperties, Theme.ToString());
			}
			gridControlProperties.Add("ColAutoResize", AutoResize);
			if (!string.IsNullOrEmpty(Tooltip))
			{
				gridControlProperties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
			if (!string.IsNullOrEmpty(AlternateText))
			{
				gridControlProperties.Add("alt", AlternateText);
			}
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					gridControlProperties.Add("ColWidth", Width);
				}
				if (!string.IsNullOrEmpty(Height))
				{
					gridControlProperties.Add("Height", Height);
				}
			}
			gridControlProperties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
			var attribute = (Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute);
			if (attribute != null && attribute.Type == eDBType.BLOB)
			{
				gridControlProperties.Add("PROP_BLOB_DISPLAY", this.Display);
			}
			return gridControlProperties;
		}
	}
}
