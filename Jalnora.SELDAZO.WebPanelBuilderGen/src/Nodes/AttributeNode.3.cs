/*
 * Decides which designer properties an attribute node shows, depending on where it sits (a grid's
 * column list or elsewhere), and renders the node as web form markup. GetWebForm branches on the
 * parent type. Grid columns go through GetPropertiesForGridAttribute plus a computed ColumnClass
 * and are emitted with WebForm.GridAttribute. Other placements use
 * GetPropertiesForAttributesSectionAttribute, with optional left and right text labels around the
 * attribute. Several checks resolve the referenced attribute to its KB object to test its database
 * type, and those type tests drive both property visibility and emitted properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef attributes declare the controls and variables this node owns,
	// each with a name pattern built around the {InternalName} placeholder.
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Variable, "TextBlock_var_{InternalName}", true)] 
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Variable, "{InternalName}_GridSettingsContainer", true)] 
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Variable, "{InternalName}_ColumnsFilterSection", true)] 
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Variable, "{InternalName}_att_ContextHelpImage", true)] 
	[NodeDefinition("Attribute", false, "Attribute", InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("InvisibleAtt")] 
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Variable, "{InternalName}_var_RightText", true)] 
	[IconDef("NoSkipAtt")] 
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Variable, "{InternalName}_var_LeftText", true)] 
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Variable, "SelectionSummary_{InternalName}", true)] 
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Variable, "TextBlock_var_Required_{InternalName}", true)] 
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Variable, "RunTimeSelection_TextBlock_{InternalName}", true)] 
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Variable, "Table_Container_{InternalName}", true)] 
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Variable, "IsVisible_{InternalName}", true)] 
	[VariableDef("GridKey", VariableVisibilityType_Enum.Variable, "GridKey_{InternalName}", true)]
	[VariableDef("AggregationsCollectionVariable", VariableVisibilityType_Enum.Variable, "Aggregations_{InternalName}", true)] 
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Variable, "Aggregation_{InternalName}", true)] 
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Variable, "S_{InternalName}", true)]

    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        // Yields a transaction only when the BaseGridNode returned by GetParent lists this node in
        // its GridAttributes and has a transaction reference; otherwise, or when the resolved
        // object is not a Transaction, the result is null.
        private Jalnora.Genexus.Common.Objects.Transaction GetRelatedTransaction()
        {
            BaseGridNode parentGridNode = GetParent<BaseGridNode>();
            if (parentGridNode != null && parentGridNode.GridAttributes.Contains(this))
            {
                KBObjectReference transactionReference = parentGridNode.Transaction;
                if (transactionReference != null)
                    return transactionReference.GetKBObject(UDMHelper.FromPart(this.Part)) as Jalnora.Genexus.Common.Objects.Transaction;
            }
            return null;
        }

        // Uses the node's current DescriptionTheme as the default value.
        private ClassType GetDescriptionThemeDefaultValue()
        {
            return this.DescriptionTheme;
        }
		
		// Walks up the Parent chain and stops at the first BaseGridNode, returning null when none
		// exists; each cast to BaseDesignerNode throws InvalidCastException if an ancestor is of
		// another type.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parentNode = (BaseDesignerNode)this.Parent;
			while (parentNode != null)
			{
				if (parentNode is BaseGridNode)
				{
					break;
				}
				parentNode = (BaseDesignerNode)parentNode.Parent;
			}
			return parentNode as BaseGridNode;
		}
        
        // Answers visibility for each known property name in turn; an unlisted name falls through
        // the switch to the exception at the end.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
        	{
                case "LeftText":
                case "RightText":
                    // IsSubclassOf is false for GridColumnsNode itself, so these texts appear only
                    // under a type derived from it, whereas the `is` checks below also accept
                    // GridColumnsNode.
                    return Visible && (this.Parent.GetType().IsSubclassOf(typeof(GridColumnsNode)));
                    
				case "Tooltip":
                    // Reads Visible from the property bag rather than this.Visible, so it reflects
                    // the value being edited.
                    return propertyBag.GetPropertyValue<bool>("Visible");
                    
                case "Display":
				{
					// Shown only when the referenced attribute resolves and is LONGVARCHAR, the
					// same condition under which the property builders emit PROP_BLOB_DISPLAY.
					KBObjectReference attributeReference = this.Attribute;
					if(attributeReference != null)
					{		
						Jalnora.Genexus.Common.Objects.Attribute attribute = attributeReference.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
						if (attribute != null)
						{	
							return attribute.Type == eDBType.LONGVARCHAR;
						}
					}
					return false;
				}

                case "SelectedByDefault":
                    // Requires all three: a GridColumnsNode parent, a grandparent grid allowing
                    // runtime column selection, and this node's own AllowRuntimeColumnSelection;
                    // the grandparent must be a GridNode, since the `as` cast otherwise yields
                    // null and dereferencing it throws.
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection ? AllowRuntimeColumnSelection : false;

                case "AllowRuntimeColumnSelection":
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                    
                case "LeftTextTheme":
                    // Theme properties only make sense when their text is non-empty, so an empty
                    // LeftText or RightText hides its theme.
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType().IsSubclassOf(typeof(GridColumnsNode));

                case "RightTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType().IsSubclassOf(typeof(GridColumnsNode));

                case "DescriptionTheme":
                    // Unlike the left and right themes, this one does not depend on Visible.
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType().IsSubclassOf(typeof(GridColumnsNode));

                case "ShowInLarge":
                case "ShowInMedium":
                case "ShowInSmall":
                case "ShowInExtraSmall":
                    if (this.Parent is GridColumnsNode)
                    {
                        // The ShowIn size flags are offered only when the root WebFormNode uses
                        // the default WebFormGenerators_Enum value.
                        return (this.Part.RootNode as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
                    }
                    else
                    {
                        return false;
                    }
                case "UseInExport":
                    if (this.Parent is GridColumnsNode)
                    {
                        // Export use is offered only when the parent grid's Detail report is
                        // enabled.
                        return (this.Parent.Parent as GridNode).Reports.GetReport(ReportTypes.Detail).Enabled;
                    }
                    else
                    {
                        return false;
                    }
                case "AlternateText":
                    {
                        // Alternate text only applies to image attributes; the reference is read
                        // from the bag's "attribute" entry and resolved against the part's model.
                        return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), UDMHelper.FromPart(this.Part));
                    }
                case "ContextualHelpValue":
                    return this.Visible;
                
                case "ConditionalCellClasses":
                    return this.Parent is GridColumnsNode;
            }
            
            // Any property name not handled above is reported with the name and this node's Name.
            throw new WebPanelDesignerException(string.Format(WebPanelDesignerResources.GetString("itemNotConsidered"), propertyName, this.Name));
        }

		// Returns false for a null reference or when the reference does not resolve to an
		// Attribute.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			Jalnora.Genexus.Common.Objects.Attribute attribute = null;
			if (kbObjectReference != null)
			{
				attribute = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (attribute != null)
				{
					return attribute.Type == eDBType.IMAGE;
				}
			}
			return false;
		}

		// Builds the description label with id "TextBlock_att_" plus CodeIdentifier, so
		// CodeIdentifier "Price" gives "TextBlock_att_Price"; a null DescriptionTheme becomes an
		// empty class.
		public string GenerateWebDescription
        {
            get
            {
                return Jalnora.Genexus.Common.Helpers.WebForm.Label(string.Format("TextBlock_att_{0}", this.CodeIdentifier),
                                     DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);
            }
        }
        
        // Collects the custom properties for an attribute outside a grid; keys differ from the
        // grid variant (GxWidth and GxHeight here versus ColWidth and Height there).
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> propertiesPair = new Dictionary<string, object>();

            // GxFormat is the position of Format within Enum.GetValues, which is sorted by
            // underlying value, not the numeric value itself; a value that is not a defined member
            // gives -1.
            propertiesPair.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), this.Format));


            ControlInfoNode objCtlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;

            if (objCtlInfoNode != null)
            {
                // Dictionary.Add throws on duplicate keys, so the helper must not insert any key
                // that this method adds afterwards.
                ControlInfoPropertiesHelper.ControlInfoProperties(objCtlInfoNode, propertiesPair, this.Theme.ToString());
            }

            propertiesPair.Add("AutoResize", this.AutoResize);

            if (!String.IsNullOrEmpty(this.Tooltip))
                propertiesPair.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));

            if (!String.IsNullOrEmpty(this.AlternateText))
                propertiesPair.Add("alt", this.AlternateText);

            // Explicit size is emitted only when auto-resize is off, and each dimension only when
            // non-empty.
            if (!AutoResize)
            {
                if (!String.IsNullOrEmpty(this.Width))
                    propertiesPair.Add("GxWidth", this.Width);

                if (!String.IsNullOrEmpty(this.Height))
                    propertiesPair.Add("GxHeight", this.Height);
            }

            // With no attribute reference, or one that does not resolve to an Attribute, the
            // null-conditional chain skips PROP_BLOB_DISPLAY.
            Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (attribute?.Type == eDBType.LONGVARCHAR)
            {
                propertiesPair.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return propertiesPair;
        }


        // Collects the custom properties for an attribute placed as a grid column.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> propertiesPair = new Dictionary<string, object>();

            propertiesPair.Add("ReturnOnClick", this.ReturnOnClick);

            // A column that returns on click is forced read-only.
            if (this.ReturnOnClick)
                propertiesPair.Add("ColReadOnly", true);

            ControlInfoNode objCtlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;

            if (objCtlInfoNode != null)
            {
                ControlInfoPropertiesHelper.ControlInfoProperties(objCtlInfoNode, propertiesPair, this.Theme.ToString());
            }

            propertiesPair.Add("ColAutoResize", this.AutoResize);

            if (!String.IsNullOrEmpty(this.Tooltip))
                propertiesPair.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));

            if (!String.IsNullOrEmpty(this.AlternateText))
                propertiesPair.Add("alt", this.AlternateText);

            if (!AutoResize)
            {
                if (!String.IsNullOrEmpty(this.Width))
                    propertiesPair.Add("ColWidth", this.Width);

                if (!String.IsNullOrEmpty(this.Height))
                    propertiesPair.Add("Height", this.Height);
            }

            // Same index-based format code as the non-grid builder, added after the control-info
            // entries here.
            propertiesPair.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), this.Format));

            Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (attribute?.Type == eDBType.LONGVARCHAR)
            {
                propertiesPair.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return propertiesPair;
        }

        // Emits a grid column when the parent is a GridColumnsNode, otherwise a standalone
        // attribute. In both branches Attribute must be set, because GetQualifiedName is called on
        // it directly.
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder formContent = new StringBuilder();
            Dictionary<string, object> gridAttributeProperties;
            string name;
            Dictionary<string, object> propertiesPair;
            if (this.Parent is GridColumnsNode)
            {
                gridAttributeProperties = GetPropertiesForGridAttribute();
                // The indexer sets ColumnClass without throwing on an existing key; ordering
                // classes are requested only when this node allows ordering on the column title
                // and the designer settings enable it.
                gridAttributeProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().OrderOnColumnTitle));
                
                formContent.Append(
                    Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute(this.Attribute.GetQualifiedName(UDMHelper.FromPart(this.Part)),
                        this.Theme != null ? this.Theme.ToString() : string.Empty,
                        this.Description,
                        this.Visible,
                        customProperties: gridAttributeProperties
                ));
            }
            else
            {
                name = this.Attribute.GetQualifiedName(UDMHelper.FromPart(this.Part));
                propertiesPair = GetPropertiesForAttributesSectionAttribute();

                if (!String.IsNullOrEmpty(this.LeftText))
                {
                    formContent.Append(Jalnora.Genexus.Common.Helpers.WebForm.Label($"{this.CodeIdentifier}_att_LeftText",
                                this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty,
                                this.LeftText));
                }
                
                // Output order is left label, attribute, right label, concatenated with no
                // separator.
                formContent.Append(
                    Jalnora.Genexus.Common.Helpers.WebForm.Attribute(
                        name,
                        this.Theme != null ? this.Theme.ToString() : string.Empty,
                        customProperties: propertiesPair
                ));
                        
                // Each side label is emitted only for non-empty text, with an empty class when its
                // theme is null.
                if (!String.IsNullOrEmpty(this.RightText))
                {
                    formContent.Append(Jalnora.Genexus.Common.Helpers.WebForm.Label($"{this.CodeIdentifier}_att_RightText",
                                this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty,
                                this.RightText));
                }
            }

            return formContent.ToString();
        }
    }
}
