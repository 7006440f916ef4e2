/*
 * The AttributeNode partial class describes an attribute element in a web panel designer tree and
 * decides its defaults, property visibility and rendering settings from where it sits. Its methods
 * look at the enclosing nodes (filters, an attributes collection under a grid or multiple
 * selection, or grid columns) and at the generator type of the instance's web form.
 * IsVisibleProperty is the central switch, and the type of the referenced knowledge-base attribute
 * (BLOB, NUMERIC or BITMAP) gates type-specific properties. The attributes-section dictionary
 * reads the ControlInfo child, the sizing properties and the same referenced attribute to build
 * the rendering settings.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Enum = System.Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control and variable definitions below give name patterns that embed {InternalName},
	// alongside two icon definitions.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameReadonly = true, InternalNameVisible = true, ImageProperties = "NoSkip: Visible:Required", CaptionProperties = "Attribute")]
	//Controls
	[ControlDefAttribute("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDefAttribute("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
    [ControlDefAttribute("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDefAttribute("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDefAttribute("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDefAttribute("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "RunTimeSelection_TextBlock_{InternalName}", true)]
    // Variables
    [VariableDefAttribute("GridKey", VariableVisibilityType_Enum.Inside, "GridKey_{InternalName}", true)]
    [VariableDefAttribute("AggregationVariable", VariableVisibilityType_Enum.Inside, "Aggregation_{InternalName}", true)]
    [VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Inside, "SelectionSummary_{InternalName}", true)]
    [VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Inside, "S_{InternalName}", true)]
    [VariableDefAttribute("IsVisibleVariable", VariableVisibilityType_Enum.Inside, "IsVisible_{InternalName}", true)]

	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {
		// The checks run in a fixed order, so an HTML50 generator always yields "Label" even
		// inside filters or grids. Otherwise "_Block" is appended only when DescriptionLayout is
		// "Top". For example, a non-HTML50 filter attribute with layout "Top" gets
		// "TextBlock_FilterDesc_Block", and with any other layout it gets "TextBlock_FilterDesc".
		private ClassType GetDescriptionThemeDefaultValue()
		{
			if ((Instance.WebForm as WebFormNode).GetWebPanelGeneratorType() == WebFormGenerators_Enum.HTML50)
			{
				return new ClassType(base.Model, "Label");
			}
			if (this.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(base.Model, string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
			AttributesNode attributesNode = base.GetParent<AttributesNode>();
			// Only the direct parent of the nearest attributes collection is tested. An attributes
			// collection nested deeper inside a grid falls through to the transaction description
			// class.
			if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
			{
				return new ClassType(base.Model, string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
			return new ClassType(base.Model, string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
		}

        // Walks upward from Parent, casting each ancestor to BaseDesignerNode, and stops at the
        // first BaseGridNode. It returns null when the root is passed without finding one.
        private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode baseDesignerNode = (BaseDesignerNode)this.Parent;
			while (baseDesignerNode != null && !(baseDesignerNode is BaseGridNode))
			{
				baseDesignerNode = (BaseDesignerNode)baseDesignerNode.GetParent();
			}
			return baseDesignerNode as BaseGridNode;
        }

        // Answers whether the designer shows a property. Any name without a case throws, so a new
        // property that relies on this check needs its own case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "DescriptionTheme":
                    // The description is read from the property bag, so the theme hides as soon as
                    // the edited description is cleared.
                    if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
                    {
                        return false;
                    }
                    return Parent.GetType() != typeof(GridColumnsNode);
                case "RightText":
                case "LeftText":
                    // These cases use this node's Visible property. The Tooltip case reads
                    // "Visible" from the bag instead.
                    if (!Visible)
                    {
                        return false;
                    }
                    return Parent.GetType() != typeof(GridColumnsNode);
                case "RightTextTheme":
                    if (!Visible)
                    {
                        return false;
                    }
                    if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
                    {
                        return false;
                    }
                    return Parent.GetType() != typeof(GridColumnsNode);
                case "LeftTextTheme":
                    if (!Visible)
                    {
                        return false;
                    }
                    if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
                    {
                        return false;
                    }
                    return Parent.GetType() != typeof(GridColumnsNode);
                case "NoSkip":
                    return Parent.GetType() != typeof(GridColumnsNode);
                case "Display":
                    {
                        KBObjectReference kBObjectReference = Attribute;
                        // A null reference, a non-Attribute object or any type other than BLOB
                        // hides Display. This matches the dictionary builder, which emits
                        // PROP_BLOB_DISPLAY only for BLOB.
                        if (!(((kBObjectReference != null) ? kBObjectReference.GetKBObject(base.Model) : null) is Jalnora.Genexus.Common.Objects.Attribute { Type: eDBType.BLOB }))
                        {
                            return false;
                        }
                        return true;
                    }
                case "AllowRuntimeColumnSelection":
                    if (!(Parent is GridColumnsNode))
                    {
                        return false;
                    }
                    // The grid is taken as the parent of the GridColumnsNode, so the column option
                    // follows the grid-level AllowRuntimeColumnSelection flag.
                    return (Parent.GetParent() as GridNode).AllowRuntimeColumnSelection;
                case "SelectedByDefault":
                    if (!(Parent is GridColumnsNode))
                    {
                        return false;
                    }
                    if (!(Parent.GetParent() as GridNode).AllowRuntimeColumnSelection)
                    {
                        return false;
                    }
                    // Both the grid-level and this column's AllowRuntimeColumnSelection must be
                    // true for SelectedByDefault to show.
                    return AllowRuntimeColumnSelection;
                case "UseInExport":
                    if (!(Parent is GridColumnsNode))
                    {
                        return false;
                    }
                    return (Parent.GetParent() as GridNode).AllowExport;
                case "IncludeAggregation":
                    {
                        if (!(Parent is GridColumnsNode))
                        {
                            return false;
                        }
                        KBObjectReference kBObjectReference = Attribute;
                        // Aggregation is offered only for numeric attributes placed as grid
                        // columns.
                        if (!(((kBObjectReference != null) ? kBObjectReference.GetKBObject(base.Model) : null) is Jalnora.Genexus.Common.Objects.Attribute { Type: eDBType.NUMERIC }))
                        {
                            return false;
                        }
                        return true;
                    }
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    if (!(Parent is GridColumnsNode))
                    {
                        return false;
                    }
                    // The breakpoint flags apply only to grid columns rendered by the HTML50
                    // generator.
                    return (Instance.WebForm as WebFormNode).GetWebPanelGeneratorType() == WebFormGenerators_Enum.HTML50;
                case "ConditionalCellClasses":
                    return Parent is GridColumnsNode;
                case "Width":
                case "Height":
                    // This mirrors the dictionary builder, which emits GxWidth and GxHeight only
                    // when AutoResize is false.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "AlternateText":
                    // The bag key "attribute" is lowercase here and is read from the bag, not from
                    // the Attribute property.
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), base.Model);
                case "ContextualHelpValue":
                    return Visible;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PropertyNotHandled, propertyName, Name));
            }
        }

        // Returns false for a null reference or a non-Attribute object, and true only for BITMAP
        // attributes.
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if (kbObjectReference == null)
			{
				return false;
			}
			Jalnora.Genexus.Common.Objects.Attribute attribute = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute == null)
			{
				return false;
			}
			return attribute.Type == eDBType.BITMAP;
        }

        #region IWebFormGenerator Members

        // Plain concatenation with no separators: the control name, then the theme's string form
        // (nothing when the theme is null), then Description.
        public string GenerateWebDescription => string.Format("TextBlock_att_{0}", InternalName) + ((DescriptionTheme != null) ? DescriptionTheme.ToString() : string.Empty) + Description;

private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// GxFormat is the position of Format in Enum.GetValues order, which sorts by
			// underlying value, not the value itself. If Format is the third value this gives 2,
			// and an undefined value gives -1. Changing the enum's values shifts the emitted
			// number.
			dictionary.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
			if (base.SelectSingleElement("ControlInfo") is ControlInfoNode controlInfoNode)
			{
				// ControlInfo writes into the same dictionary first. Because the later Add calls
				// throw on duplicate keys, it must not add AutoResize, title, alt, GxWidth,
				// GxHeight or PROP_BLOB_DISPLAY.
				controlInfoNode.GetControlInfoProperties(dictionary);
			}
			dictionary.Add("AutoResize", AutoResize);
			if (!string.IsNullOrEmpty(Tooltip))
			{
				// Only the title goes through ParseQuotesInText; the alt text is added unchanged.
				dictionary.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
			if (!string.IsNullOrEmpty(AlternateText))
			{
				dictionary.Add("alt", AlternateText);
			}
			if (!AutoResize)
			{
				// Explicit sizes are emitted only when AutoResize is off and the value is
				// non-empty, so an empty Width adds no key at all.
				if (!string.IsNullOrEmpty(Width))
				{
					dictionary.Add("GxWidth", Width);
				}
				if (!string.IsNullOrEmpty(Height))
				{
					dictionary.Add("GxHeight", Height);
				}
			}
			Jalnora.Genexus.Common.Objects.Attribute attribute2 = (Attribute?.GetKBObject(base.Model) as Jalnora.Genexus.Common.Objects.Attribute);
			// A missing reference gives a null type, which never equals BLOB, so PROP_BLOB_DISPLAY
			// is left out.
			if (((attribute2 != null) ? new eDBType?(attribute2.Type) : ((eDBType?)null)) == eDBType.BLOB)
			{
				dictionary.Add("PROP_BLOB_DISPLAY", Display);
			}
			return dictionary;
        }

        #endregion
    }
}
