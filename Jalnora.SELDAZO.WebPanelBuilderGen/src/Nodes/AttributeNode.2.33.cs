/*
 * Decides which designer properties an attribute node shows, based on where the node sits in the
 * tree and on the root web form's generator. It also picks the node's default description theme
 * class and builds the property dictionaries for generating the attribute, either in an attributes
 * section or as a grid column. Both builders read the node's own properties and merge in
 * properties from an optional ControlInfo child. They add the BLOB display setting only when the
 * referenced attribute resolves to a BLOB.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Util;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.SDT.Nodes;
using AttributeCommon = Jalnora.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.Common.Report;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each variable and control name template is filled with the node's InternalName, so
	// InternalName "Price" yields variables "S_Price" and "Aggregation_Price" and the control
	// "Table_Container_Price".
	[NodeDefinitionAttribute("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Internal, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Internal, "IsVisible_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("TableContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		// The root is expected to be a WebFormNode. The GeneXus generator always gets "Label".
		// Otherwise, a node inside a FiltersNode gets TextBlock_FilterDesc, a node in an
		// attributes section under a grid or multiple selection gets TextBlock_BoxTitle, and any
		// other node gets TextBlock_TrnAttDesc. Each of these three takes a "_Block" suffix when
		// DescriptionLayout is "Top", so a filter node with that layout gets
		// "TextBlock_FilterDesc_Block".
		ClassType GetDescriptionThemeDefaultValue()
		{
			if ((Instance.Root as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus)
			{
				return new ClassType(Model, "Label");
			}

			// The filter check runs before the attributes-section check, so a node matching both
			// gets the filter class.
			if (IsInsideParentType<FiltersNode>())
			{
				return new ClassType(Model, $"TextBlock_FilterDesc{((DescriptionLayout == "Top") ? "_Block" : "")}");
			}

			AttributesNode attributesNode = GetParent<AttributesNode>();
			if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
			{
				return new ClassType(Model, $"TextBlock_BoxTitle{((DescriptionLayout == "Top") ? "_Block" : "")}");
			}
			return new ClassType(Model, $"TextBlock_TrnAttDesc{((DescriptionLayout == "Top") ? "_Block" : "")}");
		}

		// Walks up the ancestors and returns the nearest BaseGridNode, or null after passing the
		// root without finding one.
		BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parent = (BaseDesignerNode)base.Parent;

			while (parent != null)
			{
				if (parent is BaseGridNode)
					return (BaseGridNode)parent;

				parent = (BaseDesignerNode)parent.Parent;
			}

			return (BaseGridNode)parent;
		}

		// Answers, for each known property name, whether the designer shows it; any name not
		// listed throws. Some cases read the pending values in propertyBag rather than the node's
		// own properties.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					// Exact type equality is used here, so a subclass of GridColumnsNode does not
					// count, unlike the "is" checks in other cases.
					return Parent.GetType().Equals(typeof(GridColumnsNode));
				case "Display":
					if (Attribute != null)
					{
						AttributeCommon attribute = Attribute.GetKBObject(Model) as AttributeCommon;
						if (attribute != null)
							return attribute.Type == eDBType.BLOB;
					}
					return false;
				case "UseInExport":
					// For grid columns the grandparent is assumed to be a GridNode; its
					// ShowExcelButton flag gates this property.
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).ShowExcelButton;
				case "ContextualHelpValue":
					return Visible;
				// Only numeric attributes in grid columns can show aggregation; an unset or
				// unresolvable attribute hides it.
				case "IncludeAggregation":
					if (Parent is GridColumnsNode && Attribute != null)
					{
						AttributeCommon attribute = Attribute.GetKBObject(Model) as AttributeCommon;
						if (attribute != null)
							return attribute.Type == eDBType.NUMERIC;
					}
					return false;
				case "ConditionalCellClasses":
					return Parent is GridColumnsNode;
				case "AllowRuntimeColumnSelection":
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// The responsive visibility flags apply only to grid columns when the root
					// uses the GeneXus generator.
					return Parent is GridColumnsNode && (Instance.Root as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus;
				case "DescriptionTheme":
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType().Equals(typeof(GridColumnsNode));
				case "SelectedByDefault":
					// All three conditions must hold: a grid column, a grid that allows runtime
					// column selection, and this column allowing it too.
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
				case "AlternateText":
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), Model);
				case "RightText":
				case "LeftText":
					return Visible && Parent.GetType().Equals(typeof(GridColumnsNode));
				case "LeftTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && Parent.GetType().Equals(typeof(GridColumnsNode));
				case "Width":
				case "Height":
					// Width and Height are only editable when AutoResize is off in the bag,
					// matching the builders below, which emit sizes only in that case.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "RightTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && Parent.GetType().Equals(typeof(GridColumnsNode));
				// Unknown property names are reported with the node's text to help identify it.
				default:
					throw new WebPanelDesignerException($"Could not get Antelope Web Panel Attribute property {propertyName}.{Environment.NewLine}{this.ToString()}");

			}
		}

		// Returns true only when the reference is set and resolves to an attribute of type IMAGE;
		// the reference is resolved twice.
		bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			AttributeCommon attribute;
			if (kbObjectReference != null && kbObjectReference.GetKBObject(model) as AttributeCommon != null)
			{
				attribute = kbObjectReference.GetKBObject(model) as AttributeCommon;
				return attribute.Type == eDBType.IMAGE;
			}
			return false;
		}

		// Concatenates the prefix, caption ID, theme text and description with no separators. With
		// caption ID "C1", no theme and Description "Name", the result is "TextBlock_att_C1Name".
		public string GenerateWebDescription => "TextBlock_att_" + this.BuildCaptionID() + ((DescriptionTheme != null)? DescriptionTheme.ToString(): string.Empty) + Description;

		Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			// Stores the position of Format in the array returned by Enum.GetValues, which is
			// sorted by value, so the number is an index and not the enum's underlying value; it
			// is -1 if Format is not found.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
			ControlInfoNode controlInfoNode;
			// ControlInfo properties are merged before the keys below are added. Dictionary.Add
			// throws on a duplicate key, so ControlInfo must not produce "AutoResize", "title",
			// "alt" or the size keys.
			if ((controlInfoNode = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
			properties.Add("AutoResize", AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
			{
				// Quotes in the tooltip are passed through WebLayoutHelper.ParseQuotesInText
				// before becoming the title.
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
			if (!string.IsNullOrEmpty(AlternateText))
			{
				properties.Add("alt", AlternateText);
			}
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					properties.Add("GxWidth", Width);
				}

				if (!string.IsNullOrEmpty(Height))
				{
					properties.Add("GxHeight", Height);
				}
			}
			// A missing reference gives a null attribute, so the BLOB display is skipped rather
			// than failing.
			AttributeCommon attribute = Attribute?.GetKBObject(Model) as AttributeCommon;
			if (attribute != null && attribute.Type == eDBType.BLOB)
			{
				properties.Add("PROP_BLOB_DISPLAY", Display);
			}
			return properties;
		}

		// Same inputs as the attributes-section builder, but the keys are the grid column forms
		// (ColAutoResize, ColWidth, Height). ReturnOnClick is always emitted and also makes the
		// column read-only when true.
		Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("ReturnOnClick", ReturnOnClick);
			if (ReturnOnClick)
				properties.Add("ColReadOnly", true);
			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
			properties.Add("ColAutoResize", AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
			if (!string.IsNullOrEmpty(AlternateText))
			{
				properties.Add("alt", AlternateText);
			}
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					properties.Add("ColWidth", Width);
				}

				if (!string.IsNullOrEmpty(Height))
				{
					properties.Add("Height", Height);
				}
			}
			// Format is added after ControlInfo here, so a ControlInfo "GxFormat" key would make
			// this Add throw.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
			AttributeCommon attribute = Attribute?.GetKBObject(Model) as AttributeCommon;
			if (attribute != null && attribute.Type == eDBType.BLOB)
			{
				properties.Add("PROP_BLOB_DISPLAY", Display);
			}
			return properties;
		}
	}
}
